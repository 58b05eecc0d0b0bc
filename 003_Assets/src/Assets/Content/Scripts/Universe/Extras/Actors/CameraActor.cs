/*
 * Exposes the GameObject of Camera.main as this actor's instance and gives "Camera" as the default
 * name; assigning Instance is ignored.
 */
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Represents the level main Camera as a Logic Actor.
    /// </summary>
    [AddComponentMenu("")]
    public class CameraActor : LogicActor
    {
        public CameraActor()
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "Camera";
            }
        }

        public override GameObject Instance
        {
            get
            {
                // A scene without a main camera yields null here.
                if (Camera.main == null)
                {
                    return null;
                }

                return Camera.main.gameObject;
            }
            set
            { 
            }
        }
    }
}
