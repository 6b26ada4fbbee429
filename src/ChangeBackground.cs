using UnityEngine;
using Dalvizo;

public class ChangeBackground : MonoBehaviour
{
	public Material[] materials;
    private bool valid = false;

   // To work everything out.
   // I need to explore the list and find which material will be used. if the next level will change the level do so.
    public int[] levelThresholds = new int[3]{35,60,85};


    void OnEnable ()
	{
		// There must be exactly one material per threshold, or no background is set.
		if(materials.Length != levelThresholds.Length)
        {
            Debug.LogError("ISSUE ISSUE LEVEL SELECT NUM OF MATERIALS");
            return;
        }
        else
        {
            valid = true;
        }

        var lastMaze = Dalvizo.GameState.Instance.lastCompletedLevel;
       
        // For the next level.
        if(lastMaze.nextMaze != null)
        {
            // The background is chosen for the level that comes next, not the one just finished.
            lastMaze = lastMaze.nextMaze;
        }
        
        int threshold = materials.Length-1;
        for(int i = 0; i < materials.Length; i++)
        {
            // Chooses the first threshold above the level id plus one. Example: with thresholds
            // 35, 60 and 85, level 40 gives index 1; levels 84 and up keep the last material.
            if(lastMaze.levelId < levelThresholds[i]-1)
            {
                threshold = i;
                break;
            }
        }
		
		var gos = this.gameObject.GetComponentsInChildren<Renderer>();
		foreach (var go in gos) 
		{
			if(go.name.StartsWith("WaterSurface"))
			{
				go.material = materials[threshold];
			}
		}
    }
}
