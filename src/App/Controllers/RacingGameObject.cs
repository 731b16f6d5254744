/*
 * Links a RacingObject data record to the PipeObject built for it, and marks itself Active when
 * Unity starts it.
 */
using App.Data;
using App.Models;
using UnityEngine;
using Utils.Splines.Pipes;

namespace App.Controllers
{
    public class RacingGameObject : MonoBehaviour
    {
        public RacingObject RacingObject;
        public PipeObject PipeObject;


        [HideInInspector]
        public bool Active { get; set; }

        public void Start()
        {
            Active = true;
        }
    }
}
