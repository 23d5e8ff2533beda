/*
 * Loads the scene named by ServiceCodeHandling.sceneToLoadOnExit when the service-code handler
 * raises ExitButtonPressed, subscribing in Start and unsubscribing on destroy.
 */
using UnityEngine;

namespace TordeRel.UnlockCode
{
   public class LoadSceneOnUnlockCodeExitButtonPressed : MonoBehaviour
   {
      void Start()
      {
         SingletonMonoBehaviour<ServiceCodeHandling>.Instance.ExitButtonPressed += LoadScene;
      }
      
      
      
      void OnDestroy()
      {
         // Unsubscribes only if the handler singleton still exists, so either object may be
         // destroyed first.
         if( SingletonMonoBehaviour<ServiceCodeHandling>.DoesInstanceExist() )
            SingletonMonoBehaviour<ServiceCodeHandling>.Instance.ExitButtonPressed -= LoadScene;
      }



      void LoadScene()
      {
         Application.LoadLevel( ServiceCodeHandling.sceneToLoadOnExit );
      }
   }
}
