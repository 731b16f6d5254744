/*
 * Plays the intro, win and defeat cutscenes as coroutines, and each one ends by invoking the
 * caller's callback with true. Play picks the coroutine by enum value. Each coroutine raises
 * IsSkippableCutScenePlaying, spawns or finds prefabs, and starts sounds and animations. It then
 * waits on a timer or an Animator state while polling the shared _interrupted flag, which
 * interruption input sets. Every started sound is kept in _sounds so StopCutsceneSounds can fade
 * them out once the scene fade starts. The intro needs LoadAdditionalAssetsForIntro to have run
 * first, because it finds the objects that method placed by their names.
 */
using System;
using App;
using Unity.Components;
using Unity.Components.Events;
using Unity.Components.Logs;
using Unity.Components.SoundsManager;
using Unity.Components.SoundsManager.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

namespace App.Views
{
   public class CutSceneView : ActiveComponent
   {
      /// <summary>
      /// Shared by all three cutscene coroutines: each resets it to false before its wait and sets
      /// it true at the end, while OnInterruptionInput can set it at any time to cut the current
      /// wait short.
      /// </summary>
      private bool _interrupted;

      /// <summary>
      /// Sounds started by the cutscenes; only StopCutsceneSounds empties it.
      /// </summary>
      private List<IAudioSourceController> _sounds = new List<IAudioSourceController>();

      protected override void OnInit()
      {
         SceneBindContainer.BindObjects(this);

         // Input can cut any running wait short, and the start of the scene fade stops every
         // collected cutscene sound.
         _viewModel.InterruptionInput.AddListener(OnInterruptionInput);
         _viewModel.SceneFadeStarted.AddListener(Cleanup);
      }

      #region Public Methods

      private void Cleanup()
      {
         StopCutsceneSounds();
      }

      public void Play(CutScene cutScene, Action<bool> callback)
      {
         // A CutScene value other than these three starts nothing, and the callback is then never
         // invoked.
         if (cutScene == CutScene.Intro)
         {
            StartCoroutine(PlayIntroCutScene(callback));
            return;
         }

         if (cutScene == CutScene.Win)
         {
            StartCoroutine(PlayWinCutScene(callback));
            return;
         }

         if (cutScene == CutScene.Defeat)
         {
            StartCoroutine(PlayDefeatCutScene(callback));
            return;
         }
      }

      private IEnumerator PlayDefeatCutScene(Action<bool> callback)
      {
         _viewModel.IsSkippableCutScenePlaying = true;
         
         GameObject nuclear = GameObject.Find("envGameNuclear");
         Object.Destroy(nuclear);
         
         GameObject player = GameObject.Find("Player");
         
         GameObject cutsceneObj = Instantiate(Resources.Load("CutScenes/defeat")) as GameObject;
         Transform cutsceneCamTransform = cutsceneObj.transform.Find("TRS");

         // The player is parented under the prefab's TRS child with zero local position and
         // rotation, so it moves with that transform for the whole cutscene.
         player.transform.parent = cutsceneCamTransform;
         player.transform.localPosition = Vector3.zero;
         player.transform.localRotation = Quaternion.identity;
         
         IAudioSourceController loop = Sound.PlayUI(SoundConfig.CutSceneDefeat);
         _sounds.Add(loop);

         _interrupted = false;
         // Waits until about 7 seconds of frame time have built up or until input interrupts; at
         // 60 fps that is roughly 420 frames.
         for (float time = 0f; time < 7f && !_interrupted; time += Time.deltaTime)
         {
            yield return new WaitForEndOfFrame();
         }

         _interrupted = true;
         _viewModel.IsSkippableCutScenePlaying = false;
         
         callback?.Invoke(true);
      }

      private IEnumerator PlayWinCutScene(Action<bool> callback)
      {
         _viewModel.IsSkippableCutScenePlaying = true;

         GameObject player = GameObject.Find("Player");

         var obj = (Instantiate(Resources.Load("CutScenes/win")) as GameObject);
         player.transform.parent = obj.transform;
         player.transform.localPosition = Vector3.zero;
         player.transform.localRotation = Quaternion.identity;

         
         IAudioSourceController loop = Sound.PlayUI(SoundConfig.CutSceneWin);
         _sounds.Add(loop);
         
         
         Animator animator = obj.GetComponentInChildren<Animator>();
      
         _interrupted = false;
         // Starts the go state on every layer of the first Animator found, from the highest layer
         // index down to 0, without waiting on any of them.
         for (int i = animator.layerCount - 1; i >= 0; --i)
         {
            PlayAnimator(animator, i, "go");
         }
                  
         for (float time = 0f; time < 7f && !_interrupted; time += Time.deltaTime)
         {
            yield return new WaitForEndOfFrame();
         }

         _interrupted = true;
         _viewModel.IsSkippableCutScenePlaying = false;

         callback?.Invoke(true);
      }

      public static void LoadAdditionalAssetsForIntro()
      {
         // The prefabs are spawned in advance under fixed names that PlayIntroCutScene looks up
         // with GameObject.Find, so this must run before Play(CutScene.Intro); the flight Animator
         // is disabled so nothing moves until the intro enables it.
         GameObject cutsceneObj = Instantiate(Resources.Load("CutScenes/flight")) as GameObject;
         cutsceneObj.name = "__cutSceneFlight__";
         cutsceneObj.GetComponent<Animator>().enabled = false;

         Transform sphereTransform = cutsceneObj.transform.Find("playerROOT/TRS/Sphere");
         // A copy of Sphere goes under the same parent at the same world position with its
         // renderer on; the intro destroys this copy 0.1 seconds after it starts.
         GameObject sphereClone = Instantiate(sphereTransform.gameObject);
         sphereClone.transform.parent = sphereTransform.transform.parent;
         sphereClone.transform.position = sphereTransform.transform.position;
         sphereClone.name = "sphereClone";
         sphereClone.GetComponent<MeshRenderer>().enabled = true;

         GameObject attackObj = Instantiate(Resources.Load("CutScenes/attack")) as GameObject;
         attackObj.name = "__cutSceneAttack__";
      }

      public void StopCutsceneSounds()
      {
         foreach (var sound in _sounds)
         {
            // Entries that are null or have no Player are skipped, but the whole list is still
            // cleared, so a later call starts empty.
            if (sound != null && sound.Player != null)
            {
               sound.Stop(false, 0.8f);
            }
         }
         _sounds.Clear();
      }

      #endregion

      #region Private Methods

      private IEnumerator PlayIntroCutScene(Action<bool> callback)
      {
         _viewModel.IsSkippableCutScenePlaying = true;
         
         GameObject flightObj = GameObject.Find("__cutSceneFlight__");
         GameObject attackObj = GameObject.Find("__cutSceneAttack__");
         
         Camera.main.farClipPlane = 5000f;

         _interrupted = false;
         //play cut scene 1
         IAudioSourceController attack = Sound.PlayUI(SoundConfig.CutSceneAttack);
         _sounds.Add(attack);
         Destroy(flightObj.transform.Find("playerROOT/TRS/sphereClone").gameObject, 0.1f);
         
         var flightAnimator = flightObj.GetComponent<Animator>();
         flightAnimator.enabled = true;
         // The flight runs on layer 0 until its state reaches wait; an interruption switches it to
         // the interruption state instead.
         yield return StartCoroutine(PlayAnimatorWithInterruption(flightAnimator, "CutSceneFlight", true));
         
         if (_interrupted)
         {
            // After an interrupted flight the attack sound fades out, jumps to 6.431 seconds and
            // fades back in, while the rest of the intro goes on.
            StartCoroutine(ChangeSoundTimeWithFade(attack, 6.431f));
         }
         
         if (!Controllers.Logic.IsFirstLaunchEver(_model))
         {
            // Outside the very first launch the flag is forced true, so the wait on the attack
            // animation below ends after two frames while the animation itself still starts; an
            // interruption during the flight leaves the flag true with the same effect.
            _interrupted = true;
         }
         
         //play cut scene 2
         Animator animator0 = attackObj.GetComponent<Animator>();
         animator0.enabled = true;

         // Check layers
         for (int i = animator0.layerCount - 1; i >= 0; --i)
         {
            if (i == 0)
            {
               yield return StartCoroutine(PlayAnimatorWithInterruption(animator0, i, "go", false));
            }
            else
            {
               PlayAnimator(animator0, i, "go");
            }
         }

         _interrupted = true;
         _viewModel.IsSkippableCutScenePlaying = false;
         
         callback?.Invoke(true);
      }

      private IEnumerator ChangeSoundTimeWithFade(IAudioSourceController a, float time)
      {
         // The fade-out and the wait both last 0.8 seconds, so the playback time jumps only after
         // the sound is silent.
         a.FadeOut(0.8f, 0f);
         yield return new WaitForSeconds(0.8f);
         a.Player.time = time;
         a.FadeIn(0.8f);
      }
      
      private void OnInterruptionInput()
      {
         _interrupted = true;
      }

      private void PlayAnimator(Animator animator, int layerIndex, string stateName)
      {
         int stateHash = UnityUtils.HashOnLayer(animator.GetLayerName(layerIndex), stateName);
         animator.Play(stateHash);
      }

      private IEnumerator PlayAnimatorWithInterruption(Animator animator, int layerIndex, string stateName, bool resetOnInterruption)
      {
         string layerName = animator.GetLayerName(layerIndex);
         int stateHash = UnityUtils.HashOnLayer(layerName, stateName);
         int waitHash = UnityUtils.HashOnLayer(layerName, "wait");
         animator.Play(stateHash);

         // One frame passes before the first check, and the loop waits one more before each check,
         // so the Animator has entered the requested state before its current hash is compared.
         yield return new WaitForEndOfFrame();
         do
         {
            yield return new WaitForEndOfFrame();
            if (_interrupted)
            {
               if (!resetOnInterruption)
               {
                  break;
               }
               
               int interruptHash = UnityUtils.HashOnLayer(layerName, "interruption");
               animator.Play(interruptHash);
               break;
            }

            // The loop ends when the layer's current state hash equals the wait hash from
            // HashOnLayer, or on interruption.
            stateHash = animator.GetCurrentAnimatorStateInfo(layerIndex).nameHash;
         } while (stateHash != waitHash);
      }

      /// <summary>
      /// Shorthand for layer 0.
      /// </summary>
      private IEnumerator PlayAnimatorWithInterruption(Animator animator, string stateName, bool resetOnInterruption)
      {
         return PlayAnimatorWithInterruption(animator, 0, stateName, resetOnInterruption);
      }

      #endregion
   }
}
