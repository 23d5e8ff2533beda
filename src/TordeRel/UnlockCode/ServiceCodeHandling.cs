using System;

namespace TordeRel.UnlockCode
{
   /// <summary>
   /// The unlock code screen. Its exit button calls OnExitButtonPressed.
   /// </summary>
   public class ServiceCodeHandling : SingletonMonoBehaviour<ServiceCodeHandling>
   {
      public static string sceneToLoadOnExit;

      public event Action ExitButtonPressed;

      public void OnExitButtonPressed()
      {
         if( ExitButtonPressed != null )
            ExitButtonPressed();
      }
   }
}
