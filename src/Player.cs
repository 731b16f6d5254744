/*
 * An ActiveComponent for the player object, with empty Start and Update.
 */
using UnityEngine;

public class Player : ActiveComponent
{

  private void Start()
  {
  }

  private void Update()
  {
        
  }
}
