/*
 * Controls the meta phase between races and the end of the game. On init it binds scene objects,
 * hides the end-game screen and registers the resources view, meta tree and shop as children. Each
 * time it is enabled it either finishes the game or resumes ambient sound and shows the children.
 * Finishing the game saves the best star result per complexity, publishes a GameResults and plays
 * a win or defeat cut scene before showing the end screen. A new root candidate from the meta
 * model pushes a GameStep with generated racing parameters and reports the state done.
 */
using App.Data;
using App.Models;
using Unity.Components.Logs;
using UnityEngine;
using App.Views;
using App.Views.Meta;
using System.Collections;

namespace App.Controllers.Meta
{
    public class MetaGameController : StateController
    {
        [SceneBind]
        private ShopController _shop;

        [SceneBind]
        private MetaTreeController _metaTree;

        [SceneBind]
        private ResourcesView _resourcesView;

        [SceneBind("GameEndScreen", startActive: true)]
        private EndGameView _egView;

        /// <summary>
        /// Touch input must be held longer than this many seconds before the head starts rotating.
        /// The rotation rate is in degrees per second, scaled by the input value.
        /// </summary>
        private float _inputHoldTime = 0.5f;
        private float _rotationSpeed = 10.0f;

        private float _inputCurrentTime;

        #region StateController

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);

            _egView.Init();
            _egView.Disable();

            _metaTree.Init();
            _shop.Init();
            _resourcesView.Init();

            Children.Add(_resourcesView);
            Children.Add(_metaTree);
            Children.Add(_shop);

            SwitchChildren(false);

            _egView.OnClosePressed.AddListener(OnEGViewClosePressed);

            _model.MetaModel.RootCandidateUpdated.AddListener(OnRootCandidateUpdated);
        }

        protected override void OnACEnabled()
        {
            bool win = Logic.IsGameEnded(_model);
            bool fail = Logic.IsGameFailed(_model.Resources);

            if (fail || win)
            {
                int score = 0;
                if (win)
                {
                    score = Logic.CalculateFinalScore(_model);
                }

                Complexity complexity = _model.ComplexitySet.Complexity;

                // Keeps the best score per complexity: a stored 2 with a new 1 stays 2. A loss
                // records 0, which never lowers an earlier result.
                int newResult = Mathf.Max(_model.PersistentModel.StarsHistory[complexity], score);
                _model.PersistentModel.StarsHistory[complexity] = newResult;
                Program.UpdateSaves();

                _egView.UpdateData(score, win);

                GameResults result = new GameResults();
                result.IsWin = win;
                result.Complexity = complexity;
                result.Score = score;

                _model.InstanceModel.Results.Add(result);

                Stats.AnalyticsController.RegisterGameResult(result, _model.GameplaySteps);
                // Raised after the save and the analytics call. LogicEventsManager listens to it
                // and feeds the score into its star conditions.
                _model.GameResultsCalculated.Invoke(result);

                // The assistant event fires two seconds later on its own coroutine, independent of
                // the cut scene callback.
                StartCoroutine(FireWinFailAssistantEvent(win));

                // Win is checked first, so if the game is both won and failed the win cut scene
                // plays. The end screen is enabled only from the cut scene's completion callback.
                if (win)
                {
                    _view.PlayEffect(ComplexEffectType.WinCutScene, () => _egView.Enable());
                }
                else if (fail)
                {
                    _view.PlayEffect(ComplexEffectType.DefeatCutScene, () => _egView.Enable());
                }
            }
            else
            {
                SoundProxy.StartOrResumeAmbient();
                SwitchChildren(true);
            }
        }

        IEnumerator FireWinFailAssistantEvent(bool win)
        {
            yield return new WaitForSeconds(2);
            _viewModel.AssistantEvent.Invoke(win ? AssistantEvent.sys_meta_end_win : AssistantEvent.sys_meta_end_fail);
        }

        protected override void OnACDisabled()
        {
            SoundProxy.PauseAmbient();
            SwitchChildren(false);

            // Outside VR the head may have been turned by Update. Its local rotation is reset so
            // the next enable starts facing forward.
            if (!OVRSwitcher.IsVRModeEnabled())
            {
                var head = OVRSwitcher.GetHead();
                head.localRotation = Quaternion.identity;
            }
        }

        #endregion

        private void OnEGViewClosePressed()
        {
            _egView.Disable();
            _controller.RestartApp(gameEnded: true);
        }

        private void OnRootCandidateUpdated()
        {
            StartRacing();
        }

        private RacingParams GenerateRacingParams(Branch b, GameStep lastStep)
        {
            RacingParams p = new RacingParams();

            // A null branch gives a path complexity of 0, and Logic.IsFinal still receives the
            // null branch.
            if (b != null)
            {
                p.PathComplexity = b.Data.P1;
            }
            else
            {
                p.PathComplexity = 0;
            }

            // Read before the new step is pushed, so the first step gets 0.
            p.StepNumber = _model.GameplaySteps.Count;

            if (lastStep != null)
            {
                p.LastRacingWasCritical = lastStep.RacingResult.CriticalZoneTouched;
            }

            p.IsFinal = Logic.IsFinal(b);
            return p;
        }

        private void StartRacing()
        {
            GameStep step = new GameStep();
            step.Node = _model.MetaModel.RootCandidate;
            step.Branch = _model.MetaModel.BranchToCandidate;
            step.NodeWithFog = _model.MetaModel.RootCandidate.MetaObject.WithFog;
            step.NodeWithVirus = _model.MetaModel.RootCandidate.MetaObject.WithVirus;

            // Peeked before Push so lastStep is the previous step, not the one being built. With
            // no steps, LastRacingWasCritical keeps its default.
            GameStep lastStep = null;
            if (_model.GameplaySteps.Count > 0)
            {
                lastStep = _model.GameplaySteps.Peek();
            }
            step.RacingParams = GenerateRacingParams(step.Branch, lastStep);
            _model.GameplaySteps.Push(step);
            FireStateDone();
        }

        private void Update()
        {
            if (IsEnabled && !OVRSwitcher.IsVRModeEnabled())
            {
                // _inputCurrentTime grows while input is non-zero and resets at zero. For example,
                // with i = 1, a speed of 10 and a deltaTime of 0.02, the head turns 0.2 degrees
                // around the up axis in that frame once the hold time has passed.
                float i = InputController.GetTouchInput();
                if (i != 0)
                {
                    _inputCurrentTime += Time.deltaTime;
                }
                else
                {
                    _inputCurrentTime = 0;
                }

                if (_inputCurrentTime > _inputHoldTime)
                {
                    var head = OVRSwitcher.GetHead();
                    head.Rotate(Vector3.up, Time.deltaTime * _rotationSpeed * i);
                }
            }
        }
    }
}
