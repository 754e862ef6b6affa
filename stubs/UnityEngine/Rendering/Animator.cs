// Part of the engine stand-in (replaces Unity): Animator, which keeps its parameters and layer weights and plays no clips
// (root motion only, as the host gives it), with AnimatorStateInfo, AnimatorUpdateMode and StateMachineBehaviour.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public struct AnimatorStateInfo { }

    /// <summary>A script on a state of an animator's state machine. The stand-in's animators run no state machine, so no state is entered or left.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        // The controller's layers by name, the first being the base layer; set by the scene's builder.
        [SerializeField] private string[] layers = { "Base Layer" };
        [SerializeField] private AnimatorUpdateMode updateModeValue;

        // Parameters by the hash of their name: values of this run, as in the engine, which doesn't save them.
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();

        /// <summary>The id of a parameter's name: the CRC-32 of its text.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return unchecked((int)~crc);
        }

        public AnimatorUpdateMode updateMode
        {
            get { return updateModeValue; }
            set { updateModeValue = value; }
        }

        /// <summary>
        /// A motion of the controller's clips that moves the object (root motion): while the bool
        /// parameter is set, the object goes forward at the speed, times the float parameter that
        /// scales the clip's playback if one is named. Set by the host, as a controller asset would.
        /// </summary>
        [Serializable]
        internal struct RootMotion
        {
            public int boolParameter;
            public int speedParameter;
            public float speed;
        }

        [SerializeField] internal List<RootMotion> rootMotions = new List<RootMotion>();

        private static readonly List<Animator> animators = new List<Animator>();
        private Vector3 deltaPositionValue;

        public Animator()
        {
            animators.Add(this);
        }

        /// <summary>How far root motion moved the object in this frame.</summary>
        public Vector3 deltaPosition { get { return deltaPositionValue; } }

        /// <summary>The animation step of a frame: each active animator's root motion, then OnAnimatorMove of the scripts beside it.</summary>
        internal static void UpdateAll()
        {
            animators.RemoveAll(a => a.isDestroyed);
            foreach (Animator animator in animators.ToArray())
            {
                if (animator.gameObject == null || animator.gameObject.isAsset || !animator.isActiveAndEnabled)
                {
                    continue;
                }
                float delta = animator.updateModeValue == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
                animator.deltaPositionValue = Vector3.zero;
                foreach (RootMotion motion in animator.rootMotions)
                {
                    if (animator.GetBool(motion.boolParameter))
                    {
                        float scale = motion.speedParameter != 0 && animator.floats.ContainsKey(motion.speedParameter) ? animator.floats[motion.speedParameter] : 1f;
                        animator.deltaPositionValue += animator.transform.forward * motion.speed * scale * delta;
                    }
                }
                foreach (MonoBehaviour script in animator.GetComponents<MonoBehaviour>())
                {
                    if (script.isActiveAndEnabled && script.messages != null && script.messages.methods.onAnimatorMove != null)
                    {
                        Messages.Call(script, script.messages.methods.onAnimatorMove);
                    }
                }
            }
        }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }

        public void SetFloat(int id, float value) { floats[id] = value; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }

        public void SetInteger(int id, int value) { ints[id] = value; }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }

        public void SetBool(int id, bool value) { bools[id] = value; }

        public bool GetBool(string name) { return GetBool(StringToHash(name)); }

        public bool GetBool(int id)
        {
            bool value;
            return bools.TryGetValue(id, out value) && value;
        }

        /// <summary>Sets a trigger; a transition of the state machine would use it up, and the stand-in runs none, so it stays set.</summary>
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        public void SetTrigger(int id) { bools[id] = true; }

        /// <summary>The index of the controller's layer of that name, or -1.</summary>
        public int GetLayerIndex(string layerName)
        {
            return System.Array.IndexOf(layers, layerName);
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            layerWeights[layerIndex] = weight;
        }

        /// <summary>Leaves the playback of a recording: the stand-in records and plays back nothing, so it animates as before.</summary>
        public void StopPlayback() { }
    }
}
