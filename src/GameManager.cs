/*
 * Keeps session and pause flags, freezes or restores Unity's clock through Time.timeScale, and
 * sets the shared location to GAME on restart and resume.
 */
using UnityEngine;


using UnityEngine.SceneManagement;



public class GameManager : MinotiaClass, IGameManager

{

    bool isPlayingGame = false;

    bool isPaused = false;



    public virtual void Restart()

    {

        Time.timeScale = 1;

        isPlayingGame = true;

        isPaused = false;



        Dalvizo.GameState.CurrentGameLocation = Dalvizo.GameState.GameLocation.GAME;

    }



    public virtual void PauseGame()

    {

        // A time scale of 0 makes Time.deltaTime zero, halting scaled updates until ResumeGame or
        // Restart sets it back to 1.
        Time.timeScale = 0;

        isPaused = true;

    }



    public virtual void ResumeGame()

    {

        Time.timeScale = 1;

        isPaused = false;

        Dalvizo.GameState.CurrentGameLocation = Dalvizo.GameState.GameLocation.GAME;

    }



    public virtual void QuitGame()

    {

        Time.timeScale = 1;

        isPlayingGame = false;

        isPaused = false;

    }



    public virtual void EndGame()

    {

        // Unlike QuitGame, the time scale is left unchanged.
        isPlayingGame = false;

        isPaused = false;

    }



    public void SetIsPlayingGame(bool state)

    {

        isPlayingGame = state;

    }



    public virtual bool IsPlayingGame()

    {

        // Both conditions must hold, so a set flag alone reads as not playing outside GAME.
        return isPlayingGame && Dalvizo.GameState.CurrentGameLocation == Dalvizo.GameState.GameLocation.GAME;

    }



    public virtual bool IsPaused()

    {

        return isPaused;

    }

}
