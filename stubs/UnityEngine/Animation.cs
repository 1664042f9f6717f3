// Stand-in for Unity's legacy Animation, AnimationState and AnimationClip (Unity is not part of this
// program): states by clip name whose time, weight and enabled flag the loop advances (speed, wrap mode and
// fades honoured); a non-looping state stops at its end. No pose is sampled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name]
        {
            get { return states.FirstOrDefault(s => s.name == name); }
        }

        public bool isPlaying
        {
            get { return states.Any(s => s.enabled); }
        }

        public IEnumerator GetEnumerator()
        {
            return states.ToList().GetEnumerator();
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            states.Add(new AnimationState(this, clip, newName));
        }

        public void RemoveClip(string clipName)
        {
            states.RemoveAll(s => s.name == clipName);
        }

        public AnimationClip GetClip(string name)
        {
            var state = this[name];
            return state != null ? state.clip : null;
        }

        public int GetClipCount()
        {
            return states.Count;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        /// <summary>
        /// Stops the other states of the layer and plays the named one at full weight; a state already
        /// playing is not rewound.
        /// </summary>
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null)
            {
                return false;
            }
            foreach (var other in states.Where(s => s != state && s.layer == state.layer))
            {
                other.Stop();
            }
            state.enabled = true;
            state.weight = 1f;
            state.targetWeight = 1f;
            state.fadeSpeed = 0f;
            return true;
        }

        /// <summary>
        /// Fades the named state in and the others of its layer out over the given time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength)
        {
            var state = this[animation];
            if (state == null)
            {
                return;
            }
            foreach (var other in states.Where(s => s != state && s.layer == state.layer && s.enabled))
            {
                other.FadeTo(0f, fadeLength, true);
            }
            state.enabled = true;
            state.FadeTo(1f, fadeLength, false);
        }

        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            var state = this[animation];
            if (state == null)
            {
                return;
            }
            state.enabled = true;
            state.FadeTo(targetWeight, fadeLength, false);
        }

        public void Stop()
        {
            foreach (var state in states)
            {
                state.Stop();
            }
        }

        public void Rewind(string name)
        {
            var state = this[name];
            if (state != null)
            {
                state.time = 0f;
            }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which applies the current state of every
        /// enabled animation to the object straight away; no pose is ever written here.
        /// </summary>
        public void Sample()
        {
        }

        internal override void EngineAwake()
        {
            if (clip != null && this[clip.name] == null)
            {
                AddClip(clip, clip.name);
            }
        }

        internal override void EngineEnable(bool enabled)
        {
            if (enabled && playAutomatically && clip != null && !isPlaying)
            {
                Play();
            }
        }

        internal override void EngineUpdate(float deltaTime)
        {
            foreach (var state in states.ToList())
            {
                state.Advance(deltaTime);
            }
        }
    }

    public class AnimationState
    {
        private WrapMode wrap;
        private float timeValue;
        internal float targetWeight;
        internal float fadeSpeed;
        private bool stopWhenFaded;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
            wrap = clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }

        public WrapMode wrapMode
        {
            get { return wrap; }
            set { wrap = value; }
        }

        public float length
        {
            get { return clip.length; }
        }

        public float time
        {
            get { return timeValue; }
            set { timeValue = value; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? timeValue / length : 1f; }
            set { timeValue = value * length; }
        }

        public float normalizedSpeed
        {
            get { return length > 0f ? speed / length : 0f; }
            set { speed = value * length; }
        }

        /// <summary>
        /// Ignored in this stub, unlike Unity, where it limits the state to animating the given
        /// transform (and its children when recursive). No pose is sampled here, so nothing depends
        /// on it.
        /// </summary>
        public void AddMixingTransform(Transform mix, bool recursive)
        {
        }

        internal void Stop()
        {
            enabled = false;
            timeValue = 0f;
            weight = 0f;
            fadeSpeed = 0f;
        }

        internal void FadeTo(float target, float fadeLength, bool stopWhenFaded)
        {
            targetWeight = target;
            this.stopWhenFaded = stopWhenFaded;
            if (fadeLength <= 0f)
            {
                weight = target;
                fadeSpeed = 0f;
                if (stopWhenFaded && target <= 0f)
                {
                    Stop();
                }
                return;
            }
            fadeSpeed = Mathf.Abs(target - weight) / fadeLength;
        }

        internal void Advance(float deltaTime)
        {
            if (!enabled)
            {
                return;
            }
            if (fadeSpeed > 0f)
            {
                weight = Mathf.MoveTowards(weight, targetWeight, fadeSpeed * deltaTime);
                if (weight == targetWeight)
                {
                    fadeSpeed = 0f;
                    if (stopWhenFaded && weight <= 0f)
                    {
                        Stop();
                        return;
                    }
                }
            }
            timeValue += deltaTime * speed;
            if (length <= 0f)
            {
                return;
            }
            switch (wrap)
            {
                case WrapMode.Loop:
                case WrapMode.PingPong:
                    break;
                case WrapMode.ClampForever:
                    timeValue = Mathf.Max(timeValue, 0f);
                    break;
                default:
                    if (timeValue >= length || timeValue < 0f)
                    {
                        Stop();
                    }
                    break;
            }
        }
    }

    public class AnimationClip : Object
    {
        private float lengthValue;

        public WrapMode wrapMode { get; set; }

        public float length
        {
            get { return lengthValue; }
        }

        /// <summary>
        /// The clip lasts until the end of its longest curve.
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve != null && curve.length > 0)
            {
                lengthValue = Mathf.Max(lengthValue, curve.keys[curve.length - 1].time);
            }
        }
    }

    public enum AnimationBlendMode
    {
        Blend = 0,
        Additive = 1
    }
}
