/*
 * Asset pairing a difficulty rating, limited to 0–20 in the inspector, with a curve that falls
 * from 1 to 0.
 */
using UnityEngine;

public class MinotiaSet : ScriptableObject {

    [Range(0, 20)]
    public int difficultyRating = 1;

    public AnimationCurve difficultyCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));

}
