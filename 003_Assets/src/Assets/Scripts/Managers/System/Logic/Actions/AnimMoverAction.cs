/*
 * Logic action that moves a GameObject along three position curves, offset from where it stood
 * when Enable ran. Enable resets the clock, takes the latest final key time among the curves as
 * the duration, and records the origin. Each Play advances the clock by the frame time and sets
 * the position to origin plus the three curve values. It resolves once the duration is reached;
 * with no target it resolves at once.
 */
namespace Logic
{
    using Inspector;
    using UnityEngine;

    [AdvancedInspector, AddComponentMenu(""), Descriptor(Name = "Anim Mover")]
    public class AnimMoverAction : LogicAction
    {
        [Inspect, SerializeField]
        private LogicReference target;
        [Inspect, SerializeField, Descriptor(1f, 0f, 0f)]
        private AnimationCurve xPosition = AnimationCurve.Linear(0f, 0f, 1f, 0f);
        [Inspect, SerializeField, Descriptor(0f, 1f, 0f)]
        private AnimationCurve yPosition = AnimationCurve.Linear(0f, 0f, 1f, 0f);
        [Inspect, SerializeField, Descriptor(0f, 0f, 1f)]
        private AnimationCurve zPosition = AnimationCurve.Linear(0f, 0f, 1f, 0f);
        private float time;
        private float maxTime;
        private Vector3 originPosition = new Vector3();

        public override void Enable()
        {
            this.time = 0f;
            // Reads each curve's last key, so every curve needs at least one key. With end times
            // of 1, 2.5 and 2, the duration is 2.5.
            float xEndTime = this.xPosition.keys[this.xPosition.keys.Length - 1].time;
            float yEndTime = this.yPosition.keys[this.yPosition.keys.Length - 1].time;
            float zEndTime = this.zPosition.keys[this.zPosition.keys.Length - 1].time;

            if (xEndTime >= yEndTime && xEndTime >= zEndTime)
            {
                this.maxTime = xEndTime;
            }
            else if (yEndTime >= xEndTime && yEndTime >= zEndTime)
            {
                this.maxTime = yEndTime;
            }
            else
            {
                this.maxTime = zEndTime;
            }

            if (target == null)
            {
                return;
            }

            GameObject obj = (GameObject)this.target;
            if (obj != null)
            {
                this.originPosition = obj.transform.position;
            }
        }

        public override bool Play()
        {
            GameObject obj = (GameObject)this.target;
            if (obj == null)
            {
                return true;
            }

            // The clock starts at zero after Enable, so the first frame samples the curves at one
            // frame's delta, not at zero.
            this.time += Time.deltaTime;

            obj.transform.position = this.originPosition + new Vector3(this.xPosition.Evaluate(this.time), this.yPosition.Evaluate(this.time), this.zPosition.Evaluate(this.time));

            return this.time >= this.maxTime;
        }
    }
}
