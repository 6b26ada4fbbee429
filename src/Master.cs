/*
 * Provides a singleton Master that persists across scene loads. On first access the getter finds
 * an existing Master or creates a GameObject for one, marks it DontDestroyOnLoad, and reads
 * AudioController.Instance. OnEnable destroys any extra Master once an instance is set.
 */
using UnityEngine;

public class Master : MonoBehaviour
{
   #region Protected Members
   protected static Master mInstance;
   #endregion
   #region Accessors
   public static Master instance
   {
      get
      {
         if (mInstance == null)
         {
            mInstance = FindObjectOfType<Master>();
            if (mInstance == null)
            {
               GameObject master = new GameObject("Master", typeof(Master));
               mInstance = master.GetComponent<Master>();
            }
            
            DontDestroyOnLoad(mInstance.gameObject);
            
            // The value is discarded; the line only reads AudioController.Instance.
            var audioController = AudioController.Instance;
         }
         return mInstance;
      }
      protected set { mInstance = value; }
   }
   #endregion
   #region Loops
   protected void OnEnable()
   {
      // OnEnable never assigns mInstance, so a Master that is enabled before the accessor runs is
      // not destroyed here.
      if (mInstance != null && mInstance != this)
      {
         DestroyImmediate(gameObject);
         return;
      }
   }
   #endregion
}
