/*
 * Scene object for a spawned power-up. It shows and hides itself, puts off hiding while the cursor
 * is over it, and raises Activated for its PowerUpInstance.
 */
using System;
using UnityEngine;

namespace HeroVisionCore.Engine.PowerUp
{
    public class PowerUpRepresentation : MonoBehaviour
    {
        internal event Action Activated;

        private bool isNeedToDespawn = false;
        private bool isCursorIn = false;

        public virtual void Spawn()
        {
            isNeedToDespawn = false;
            gameObject.SetActive(true);
        }

        public virtual void Despawn()
        {
            // While the cursor is in, the hide is recorded and carried out later by
            // CursorIn(false).
            if (isCursorIn)
            {
                isNeedToDespawn = true;
            }
            else
            {
                gameObject.SetActive(false);
            }
            
        }


        public void DispatchActivated()
        {
            Debug.Log("PowerUpRepresentation::DispatchActivated()");
            // Clearing the cursor flag first lets the Despawn called by the Activated handler hide
            // the object at once.
            isCursorIn = false;

            if (Activated != null)
            {
                Debug.Log("Send Activated()!!!");
                Activated();
            }
                
        }

        public void CursorIn(bool isCursorIn)
        {
            this.isCursorIn = isCursorIn;

            if (!this.isCursorIn && isNeedToDespawn)
            {
                Despawn();
            }
        }

    }
}
