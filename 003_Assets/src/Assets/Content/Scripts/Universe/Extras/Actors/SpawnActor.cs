/*
 * Keeps a prefab template and one tracked copy of it. Enable spawns the copy when spawnOnStart is
 * set and a template is assigned, and Disable destroys it when unspawnOnEnd is set. Spawn does
 * nothing while a copy is still alive, and Unspawn clears the field, so the pair can cycle
 * repeatedly.
 */
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Represents a GameObject as a Logic Actor.
    /// The actor can spawn a template and destroy it while logic is running.
    /// </summary>
    [AddComponentMenu("")]
    public class SpawnActor : LogicActor
    {
        GameObject template;
        protected GameObject instance;

        [Inspect]
        public bool spawnOnStart = true;
        [Inspect]
        public bool unspawnOnEnd = true;

        [Inspect, DontAllowSceneObject]
        public GameObject Template
        {
            get
            {
                return template;
            }
            set
            {
                template = value;
            }
        }

        public override GameObject Instance
        {
            get
            {
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public override void Enable()
        {
            if (spawnOnStart && template)
            {
                Spawn();
            }
        }

        public override void Disable()
        {
            if (unspawnOnEnd && instance)
            {
                Unspawn();
            }
        }

        public virtual void Spawn()
        {
            if (!instance)
            {
                instance = GameObject.Instantiate(template);
            }
        }

        public virtual void Unspawn()
        {
            GameObject.Destroy(instance);
            // Unity's Destroy only takes effect at the end of the frame, so the field is cleared
            // here. This lets the next Spawn in the same frame instantiate a fresh copy.
            instance = null;
        }
    }
}
