// Stand-in for the Unity engine's Animator: parameters, a current state, triggers moving it through the
// states that the views file gives, animation events after each clip's length, StateMachineBehaviours.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly List<Animator> animators = new List<Animator>();

        [SerializeField]
        private RuntimeAnimatorController controller;
        public AnimatorUpdateMode updateMode;
        public float speed = 1f;

        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        private readonly Dictionary<string, List<StateMachineBehaviour>> stateBehaviours = new Dictionary<string, List<StateMachineBehaviour>>();
        private string state;
        private float stateTime;
        private bool justEntered;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; EnterDefault(); }
        }

        private JsonObject Data
        {
            get { return Views.Animator(controller?.name) as JsonObject; }
        }

        private JsonObject State(string name)
        {
            return name == null ? null : Data?["states"]?[name] as JsonObject;
        }

        private float Length(string name)
        {
            return (float?)State(name)?["length"] ?? 1f;
        }

        private void OnEnable()
        {
            animators.Add(this);
            parameters.Clear();
            triggers.Clear();
            EnterDefault();
        }

        private void OnDisable()
        {
            animators.Remove(this);
        }

        private void EnterDefault()
        {
            state = null;
            string first = (string)Data?["default"];
            if (first != null)
            {
                Enter(first);
            }
        }

        internal static void Tick()
        {
            foreach (Animator animator in animators.ToArray())
            {
                if (animator.isActiveAndEnabled)
                {
                    animator.Advance(animator.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
                }
            }
        }

        private void Advance(float delta)
        {
            foreach (string trigger in triggers.ToArray())
            {
                string target = Target("triggers", trigger);
                if (target != null)
                {
                    triggers.Remove(trigger);
                    Enter(target);
                }
            }
            JsonObject data = State(state);
            if (data == null)
            {
                return;
            }
            string entered = state;
            float from = stateTime;
            stateTime += delta * speed;
            float length = Length(state);
            foreach (JsonNode e in data["events"] as JsonArray ?? new JsonArray())
            {
                float at = (float?)e["time"] ?? length;
                if ((at > from || (justEntered && at <= 0f)) && at <= stateTime && state == entered && isActiveAndEnabled)
                {
                    Fire((string)e["method"], e["arg"]);
                }
            }
            justEntered = false;
            if (state != entered || !isActiveAndEnabled)
            {
                return;
            }
            foreach (StateMachineBehaviour b in Behaviours(state))
            {
                b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
            }
            if (stateTime >= length)
            {
                string next = (string)data["next"];
                if (next != null)
                {
                    Enter(next);
                }
                else if ((bool?)data["loop"] == true && length > 0f)
                {
                    stateTime -= length;
                    justEntered = true;
                }
            }
        }

        private string Target(string kind, string key)
        {
            JsonNode target = Data?[kind]?[key];
            if (target is JsonObject byState)
            {
                target = byState[state ?? ""] ?? byState["*"];
            }
            return (string)target;
        }

        private void Fire(string method, JsonNode arg)
        {
            object value = arg == null ? null : arg is JsonValue v && v.TryGetValue(out double d) ? (object)(float)d : arg.ToString();
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                EngineLoop.CallMessage(mb, method, value);
            }
        }

        private List<StateMachineBehaviour> Behaviours(string name)
        {
            if (name == null)
            {
                return new List<StateMachineBehaviour>();
            }
            if (!stateBehaviours.TryGetValue(name, out List<StateMachineBehaviour> list))
            {
                list = new List<StateMachineBehaviour>();
                foreach (JsonNode b in State(name)?["behaviours"] as JsonArray ?? new JsonArray())
                {
                    StateMachineBehaviour behaviour = (StateMachineBehaviour)Activator.CreateInstance(Views.FindType((string)b["type"], typeof(StateMachineBehaviour)));
                    Views.SetPlainFields(behaviour, b["fields"] as JsonObject);
                    list.Add(behaviour);
                }
                stateBehaviours[name] = list;
            }
            return list;
        }

        private void Enter(string name)
        {
            string old = state;
            if (old != null)
            {
                foreach (StateMachineBehaviour b in Behaviours(old))
                {
                    b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
                }
            }
            state = name;
            stateTime = 0f;
            justEntered = true;
            foreach (StateMachineBehaviour b in Behaviours(name))
            {
                b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
            }
        }

        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                hash = (hash ^ b) * 16777619;
            }
            return (int)hash;
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            bool changed = !(parameters.TryGetValue(name, out object old) && old is bool b && b == value);
            parameters[name] = value;
            string target = Target("bools", name + "=" + (value ? "true" : "false"));
            if (changed && target != null)
            {
                Enter(target);
            }
        }

        public bool GetBool(string name)
        {
            return parameters.TryGetValue(name, out object v) && v is bool b && b;
        }

        /// <summary>
        /// A float or integer parameter only stores its value in this stub, and no transition reads
        /// it; in Unity, conditions on such parameters can start transitions.
        /// </summary>
        public void SetFloat(string name, float value)
        {
            parameters[name] = value;
        }

        public float GetFloat(string name)
        {
            return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        }

        public void SetInteger(string name, int value)
        {
            parameters[name] = value;
        }

        public int GetInteger(string name)
        {
            return parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        /// <summary>
        /// This stub enters the state at once and ignores the layer. Unity applies Play at the next
        /// Animator update, on the given layer, or on the first layer that has the state when the
        /// layer is -1.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            Enter(stateName);
            stateTime = normalizedTime * Length(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length = Length(state);
            return new AnimatorStateInfo(state ?? "", length, length > 0f ? stateTime / length : 1f, (bool?)State(state)?["loop"] == true);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return state == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(Clip(state)) };
        }

        /// <summary>
        /// This stub always returns an empty array because it has no blended transitions, while
        /// Unity returns the next state's clips during a transition.
        /// </summary>
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }

        internal static AnimationClip Clip(JsonObject data, string stateName)
        {
            return new AnimationClip { name = (string)data?["states"]?[stateName]?["clip"] ?? stateName, length = (float?)data?["states"]?[stateName]?["length"] ?? 1f };
        }

        private AnimationClip Clip(string stateName)
        {
            return Clip(Data, stateName);
        }
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;

        public AnimatorStateInfo(string name, float length, float normalizedTime, bool loop)
        {
            stateName = name;
            this.length = length;
            this.normalizedTime = normalizedTime;
            this.loop = loop;
        }

        public float length { get; }
        public float normalizedTime { get; }
        public bool loop { get; }

        public int shortNameHash
        {
            get { return Animator.StringToHash(stateName); }
        }

        public int fullPathHash
        {
            get { return Animator.StringToHash("Base Layer." + stateName); }
        }

        public bool IsName(string name)
        {
            return name == stateName || name == "Base Layer." + stateName;
        }
    }

    public struct AnimatorClipInfo
    {
        public AnimatorClipInfo(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }

        /// <summary>
        /// This stub always gives 1 because no clips are blended, whereas Unity reports each clip's
        /// blend weight.
        /// </summary>
        public float weight
        {
            get { return 1f; }
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips
        {
            get
            {
                JsonObject data = Views.Animator(name) as JsonObject;
                JsonObject states = data?["states"] as JsonObject;
                return states == null ? new AnimationClip[0] : states.Select(s => Animator.Clip(data, s.Key)).ToArray();
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return Activator.CreateInstance<T>();
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        /// <summary>
        /// The Animator in this stub never calls this or OnStateMachineExit; Unity calls them when
        /// a sub-state machine is entered or left.
        /// </summary>
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
        }

        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash)
        {
        }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// This stub animates nothing, and isPlaying stays true until Stop; in Unity it turns false
        /// when a clip that does not loop ends.
        /// </summary>
        public bool Play()
        {
            isPlaying = clip != null;
            return isPlaying;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
