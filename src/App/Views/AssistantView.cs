/*
 * Adjusts which resource counters the view model shows for assistant steps and for the tutorial.
 * Each change sets flags on the view model and then fires ResourcesRedrawRequest so listeners
 * redraw from those flags.
 */
using App.Controllers;
using App.Data;
using UnityEngine.UI;
namespace App.Views
{
    public class AssistantView : ActiveComponent
    {
        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);
        }

        public void SetTutorialEnvironment()
        {
            // Tutorial setup also stops the shop from being closed; these flags stay as set until
            // other code changes them.
            _viewModel.IsShopCloseable = false;
            _viewModel.ShowTimeResource = false;
            _viewModel.ShowProteinResource = false;
            _viewModel.ResourcesRedrawRequest.Invoke();
        }

        /// <summary>
        /// Introduction hides both counters, Racing0 shows protein only, Racing1 shows both; any
        /// other event changes nothing and sends no redraw.
        /// </summary>
        public void TryToShowAction(AssistantAction action)
        {
            if (action.Event == AssistantEvent.Introduction)
            {
                _viewModel.ShowTimeResource = false;
                _viewModel.ShowProteinResource = false;
                _viewModel.ResourcesRedrawRequest.Invoke();
            }
            if (action.Event == AssistantEvent.Racing0)
            {
                _viewModel.ShowTimeResource = false;
                _viewModel.ShowProteinResource = true;
                _viewModel.ResourcesRedrawRequest.Invoke();
            }
            if (action.Event == AssistantEvent.Racing1)
            {
                _viewModel.ShowTimeResource = true;
                _viewModel.ShowProteinResource = true;
                _viewModel.ResourcesRedrawRequest.Invoke();
            }
        }

        public void TryToHideAction(AssistantAction action)
        {
        }
    }
}
