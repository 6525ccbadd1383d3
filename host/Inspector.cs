// The host's stand-in for Unity's inspector: sets a serialized field by name, as a scene's saved data would.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace LORBEVIA.Host
{
    public static class Inspector
    {
        public static T Set<T>(this T target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return target;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static object Get(this object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>
        /// A new object with the component T, optionally under a parent. setup runs before the object wakes, as the
        /// scene's saved data is there before Awake: it sets fields and adds the object's other components.
        /// </summary>
        public static T Create<T>(string name, Transform parent = null, Action<T> setup = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            T component = go.AddComponent<T>();
            if (setup != null) setup(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>A prefab asset whose root has the component T; setup sets fields and builds its children.</summary>
        public static T Prefab<T>(string name, Action<T> setup = null) where T : Component
        {
            T component = HostPlayer.CreatePrefab(name).AddComponent<T>();
            if (setup != null) setup(component);
            return component;
        }

        /// <summary>A ScriptableObject asset made in code.</summary>
        public static T Asset<T>(string name) where T : ScriptableObject
        {
            var a = ScriptableObject.CreateInstance<T>();
            a.name = name;
            return a;
        }

        /// <summary>
        /// The director's Timeline: a control clip for each (start, duration, source), which drives the ITimeControl
        /// scripts of source; with no clips it lasts fixedDuration. Returns the director.
        /// </summary>
        public static PlayableDirector Timeline(this PlayableDirector director, string name, double fixedDuration, params (double start, double duration, GameObject source)[] clips)
        {
            var timeline = Asset<TimelineAsset>(name);
            timeline.fixedDuration = fixedDuration;
            foreach (var clip in clips)
            {
                string id = clip.source.name + timeline.clips.Count;
                timeline.clips.Add(new TimelineClip { start = clip.start, duration = clip.duration, displayName = id });
                director.SetReferenceValue(id, clip.source);
            }
            director.playableAsset = timeline;
            return director;
        }

        /// <summary>
        /// An animator controller: a state for each (name, length, next state or null, looping) with its animation
        /// events (time, function name); the first is the default state.
        /// </summary>
        public static RuntimeAnimatorController Controller(string name, params (string state, float length, string next, bool loop, (float time, string function)[] events)[] states)
        {
            var controller = new RuntimeAnimatorController { name = name };
            controller.animationClips = Array.ConvertAll(states, s => new AnimationClip
            {
                name = s.state, length = s.length, wrapMode = s.loop ? WrapMode.Loop : WrapMode.Once,
                events = Array.ConvertAll(s.events ?? new (float, string)[0], e => new AnimationEvent { time = e.time, functionName = e.function }),
            });
            foreach (var s in states) if (s.next != null) controller.nextStates[s.state] = s.next;
            return controller;
        }

        public static SceneList SceneList(params string[] scenes)
        {
            var list = Asset<SceneList>(scenes.Length > 0 ? scenes[0] : "Empty");
            list.Set("scenePaths", new System.Collections.Generic.List<string>(Array.ConvertAll(scenes, s => "Assets/Scenes/" + s + ".unity")));
            return list;
        }
    }
}
