/*
 * Shows a smoothed frame time and frame rate as the text of a Unity UI Text, averaging in Update
 * and rewriting the label in LateUpdate.
 */
using System.Text;
using UnityEngine;
using UI = UnityEngine.UI;

namespace Torrotor.Framework.Diagnostics
{
    public class FpsCounter : UI.Text
    {
        private const string FpsFormat = "{0:0.0} ms ({1:0.} fps)";

        private StringBuilder stringBuilder;
        private float deltaTime;

        protected override void Awake()
        {
            base.Awake();

            stringBuilder = new StringBuilder();
        }
        private void Update()
        {
            // Moves the average 10% toward the latest frame; from 0, steady 0.02 s frames give
            // 0.002, then 0.0038, converging on 20.0 ms, 50 fps.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        }

        private void LateUpdate()
        {
            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;

            stringBuilder.Length = 0;
            stringBuilder.AppendFormat(FpsFormat, msec, fps);

            text = stringBuilder.ToString();
        }
    }
}
