/*
 * Base for state actions that run once against a root GameObject passed to Play.
 */
using UnityEngine;

namespace Logic
{
    public abstract class LogicStateAction : ScriptableComponent
    {
        public abstract void Play(GameObject root);
    }
}
