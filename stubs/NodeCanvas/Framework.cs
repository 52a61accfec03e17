// Stand-in for NodeCanvas's Status, Blackboard, Graph, Node and GraphOwner: variables kept by name, graphs ticked from their first node.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas
{
    public enum Status { Failure = 0, Success = 1, Running = 2, Error = 4 }
}

namespace NodeCanvas.Framework
{
    public interface IBlackboard
    {
        object SetValue(string varName, object value);
        T GetValue<T>(string varName);
    }

    public class Blackboard : MonoBehaviour, IBlackboard
    {
        Dictionary<string, object> m_Variables = new Dictionary<string, object>();

        public object SetValue(string varName, object value) { m_Variables[varName] = value; return value; }
        public T GetValue<T>(string varName) => m_Variables.TryGetValue(varName, out var v) && v is T t ? t : default;
    }

    public abstract class Node
    {
        public Status status { get; private set; }
        public Status Execute(Component agent, IBlackboard blackboard) => status = OnExecute(agent, blackboard);
        protected virtual Status OnExecute(Component agent, IBlackboard blackboard) => Status.Success;
    }

    public abstract class Graph
    {
        public List<Node> allNodes = new List<Node>();
        public Node primeNode;
    }

    public abstract class GraphOwner : MonoBehaviour
    {
        public bool isRunning { get; protected set; }
        public void StopBehaviour() => isRunning = false;
    }

    public abstract class GraphOwner<T> : GraphOwner where T : Graph
    {
        public T behaviour;
        void OnEnable() => isRunning = behaviour != null;
    }
}

namespace NodeCanvas.BehaviourTrees
{
    using NodeCanvas.Framework;

    public class BehaviourTree : Graph
    {
        public Status Tick(Component agent, IBlackboard blackboard) => primeNode == null ? Status.Failure : primeNode.Execute(agent, blackboard);
    }

    public class BehaviourTreeOwner : GraphOwner<BehaviourTree> { }
}
