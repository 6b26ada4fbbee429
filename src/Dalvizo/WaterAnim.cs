/*
 * Turns the object about the world y axis one step at a time, taking a step each time a countdown
 * of RateOfChangeAmount seconds runs out.
 */
using UnityEngine;

namespace Dalvizo
{
    public class WaterAnim : MonoBehaviour {

        public float RateOfChangeAmount;
        private float RateOfChange;

        private int LastRotation;

        /*
         * Use this for initialization
         */
        public void start () {
            RateOfChange = RateOfChangeAmount;
            LastRotation = 1;
        }
        /*
         * Update is called once per frame
         */
        public void Update () {
            // Counts down by frame time; when it reaches zero, the next rotation is applied and
            // the countdown restarts.
            RateOfChange -= Time.deltaTime;
			Debug.Log("RateOfChange 01" + RateOfChange);
            if (RateOfChange <= 0f) { 
                Vector3 rotationValue = new Vector3(0,RandomYValue(),0);
                transform.eulerAngles = rotationValue;
                RateOfChange = RateOfChangeAmount;
				Debug.Log("RateOfChange 02" + RateOfChange);
            }
 
        }
 
        /*
         * random rotation can be
         * 1. 90
         * 2. 180
         * 3. -90
         * 4. Back Up again
         */
        public float RandomYValue(){
            // Steps through a fixed cycle: 1 gives 90, 2 gives 180, 3 gives -90, and any other
            // value gives 0. The counter then advances and wraps from 5 back to 1.
            float randomYValue = 0;
            if(LastRotation == 1){
                randomYValue = 90;
            }else if(LastRotation == 2){
                randomYValue = 180;
            }else if(LastRotation == 3){
                randomYValue = -90;
            }else{
                randomYValue = 0;
            }
            LastRotation++;
            if(LastRotation == 5){
                LastRotation = 1;
            }
            return randomYValue;
        }
    }

}
