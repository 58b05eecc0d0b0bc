/*
 * Walks a slash-separated path from the root transform and sets the active state of the object it
 * reaches. A ".." segment steps to the parent and is skipped at the top of the hierarchy. Any
 * other segment goes through Transform.Find, and a missing one ends the call with nothing changed.
 */
using UnityEngine;

namespace Logic
{
    public class GameObjectActiveStateAction : LogicStateAction
    {
        public string path;
        public bool activate;

        public override void Play(GameObject root)
        {
            // For example, "../Lights" moves from root to its parent, then to that parent's child
            // named Lights.
            var parts = path.Split('/');
            Transform t = root.transform;
            for(int i = 0 ; i < parts.Length ; i++)
            {
                if(parts[i] == "..")
                {
                    if(t.parent != null)
                    {
                        t = t.parent;
                    }
                }
                else
                {
                    Transform sub = t.Find(parts[i]);
                    if(sub == null)
                    {
                        return;
                    }
                    t = sub;
                }
            }

            if(t == null)
            {
                return;
            }

            t.gameObject.SetActive(activate);
        }
    }
}
