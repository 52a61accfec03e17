// Stand-in for NodeCanvas's Status, Blackboard, Graph, Node and GraphOwner: variables kept by name; nothing gives a graph nodes, so a tick fails at once.
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas
{
    public enum Status { Failure = 0, Success = 1, Running = 2, Error = 4 }
}

namespace NodeCanvas.Framework
{
    public interface IBlackboard { }

    public class Blackboard : MonoBehaviour, IBlackboard
    {
        Dictionary<string, object> m_Variables = new Dictionary<string, object>();

        public object SetValue(string varName, object value) { m_Variables[varName] = value; return value; }
    }

    public abstract class Node { }

    public abstract class Graph
    {
        public List<Node> allNodes = new List<Node>();
    }

    public abstract class GraphOwner : MonoBehaviour
    {
        public void StopBehaviour() { }
    }

    public abstract class GraphOwner<T> : GraphOwner where T : Graph
    {
        public T behaviour;
    }
}

namespace NodeCanvas.BehaviourTrees
{
    using NodeCanvas.Framework;

    public class BehaviourTree : Graph
    {
        public Status Tick(Component agent, IBlackboard blackboard) => Status.Failure;
    }

    public class BehaviourTreeOwner : GraphOwner<BehaviourTree> { }
}
