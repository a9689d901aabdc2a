// Stand-in for UnityEngine.Playables: playable graphs as plain nodes (inputs, time, behaviour); the engine's evaluation is not rebuilt.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(string id, out bool idValid);
    }

    public struct ExposedReference<T> where T : Object
    {
        public string exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                bool valid;
                Object value = resolver.GetReferenceValue(exposedName, out valid);
                if (valid) return value as T;
            }
            return defaultValue as T;
        }
    }

    /// <summary>
    /// Empty in this stub; Unity's FrameData carries deltaTime, weight and other per-frame values.
    /// </summary>
    public struct FrameData
    {
    }

    internal class PlayableNode
    {
        public PlayableGraph graph;
        public PlayableBehaviour behaviour;
        public List<PlayableNode> inputs = new List<PlayableNode>();
        public PlayableNode output;
        public double time;
    }

    public struct PlayableGraph
    {
        internal class Data
        {
            public IExposedPropertyTable resolver;
            public List<PlayableNode> nodes = new List<PlayableNode>();
        }

        internal Data data;

        public static PlayableGraph Create() { return new PlayableGraph { data = new Data() }; }

        public void SetResolver(IExposedPropertyTable resolver) { data.resolver = resolver; }

        public IExposedPropertyTable GetResolver() { return data.resolver; }

        public bool Connect(Playable source, int sourceOutputPort, Playable destination, int destinationInputPort)
        {
            if (source.node.output != null || destination.node.inputs[destinationInputPort] != null) return false;
            source.node.output = destination.node;
            destination.node.inputs[destinationInputPort] = source.node;
            return true;
        }

        public Playable GetRootPlayable(int index)
        {
            foreach (PlayableNode n in data.nodes)
                if (n.output == null && index-- == 0) return new Playable(n);
            return new Playable(null);
        }

        internal PlayableNode Add(PlayableBehaviour behaviour, int inputCount)
        {
            PlayableNode n = new PlayableNode { graph = this, behaviour = behaviour };
            for (int i = 0; i < inputCount; i++) n.inputs.Add(null);
            data.nodes.Add(n);
            return n;
        }
    }

    public struct Playable
    {
        internal PlayableNode node;

        internal Playable(PlayableNode node) { this.node = node; }

        public PlayableGraph GetGraph() { return node.graph; }

        public int GetInputCount() { return node.inputs.Count; }

        public Playable GetInput(int inputPort) { return new Playable(node.inputs[inputPort]); }

        public double GetTime() { return node.time; }

        public void SetTime(double value) { node.time = value; }
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        internal PlayableNode node;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return new ScriptPlayable<T> { node = graph.Add(new T(), inputCount) };
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            return new ScriptPlayable<T> { node = graph.Add(template != null ? (T)template.Clone() : new T(), inputCount) };
        }

        public T GetBehaviour() { return (T)node.behaviour; }

        public static implicit operator Playable(ScriptPlayable<T> playable) { return new Playable(playable.node); }

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            return new ScriptPlayable<T> { node = playable.node };
        }
    }

    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable) { }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }

        internal PlayableBehaviour Clone() { return (PlayableBehaviour)MemberwiseClone(); }
    }

    public abstract class PlayableAsset : Object
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }
}
