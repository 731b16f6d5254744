/*
 * Opening one of these views closes the others: Enable broadcasts the view through the view model,
 * and every other listening instance disables itself. A view stored in the static Locked stops all
 * the other views from enabling or disabling.
 */
using UnityEngine;

namespace App.Views
{
   public class SingleView : BasicView
   {
      public static SingleView Locked;
      
      public override void Init()
      {
         _viewModel.SingleWindowStatusRequest.AddListener(OnSingleWindowStatusRequest);
         base.Init();
      }

      protected void OnSingleWindowStatusRequest(SingleView v)
      {
         if (v != this)
         {
            Disable();
         }
      }
      
      public override void Enable()
      {
         if (Locked != null && Locked != this)
         {
            return;
         }
         
         _viewModel.SingleWindowStatusRequest.Invoke(this);
         base.Enable();
      }

      public override void Disable()
      {
         if (Locked != null && Locked != this)
         {
            return;
         }

         base.Disable();
      }
   }
}
