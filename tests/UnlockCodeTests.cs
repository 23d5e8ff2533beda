/*
 * Checks that LoadSceneOnUnlockCodeExitButtonPressed loads ServiceCodeHandling.sceneToLoadOnExit
 * when the exit button is pressed. After a hook is destroyed, a press with a new scene name does
 * not load that scene.
 */
using TordeRel.UnlockCode;
using UnityEngine;
using Xunit;

namespace TordeRelTests
{
    public class UnlockCodeTests
    {
        [Fact]
        public void ExitButtonLoadsTheConfiguredSceneUntilTheHookIsDestroyed()
        {
            EngineLoop.Reset();
            ServiceCodeHandling.sceneToLoadOnExit = "Menu";
            new GameObject("Hook").AddComponent<LoadSceneOnUnlockCodeExitButtonPressed>();
            EngineLoop.RunFrame();
            ServiceCodeHandling.Instance.OnExitButtonPressed();
            Assert.Equal("Menu", Application.loadedLevelName);

            LoadSceneOnUnlockCodeExitButtonPressed hook = new GameObject("Hook").AddComponent<LoadSceneOnUnlockCodeExitButtonPressed>();
            EngineLoop.RunFrame();
            Object.Destroy(hook);
            ServiceCodeHandling.sceneToLoadOnExit = "Credits";
            ServiceCodeHandling.Instance.OnExitButtonPressed();
            // The level is still Menu, so the Credits scene set after the destroy was not loaded.
            Assert.Equal("Menu", Application.loadedLevelName);
            // This class has no Dispose, so the loop is reset here instead.
            EngineLoop.Reset();
        }
    }
}
