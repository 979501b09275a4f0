// Stand-in for Unity's Behavior package (Unity.Behavior): the node types the game derives from (Node with its Status, Action, Condition).
using System;

namespace Unity.Behavior
{
    /// <summary>A node of a behavior graph. Nodes are serializable so that Instantiate gives a clone its own nodes.</summary>
    [Serializable]
    public abstract class Node
    {
        public enum Status
        {
            Uninitialized,
            Running,
            Success,
            Failure,
            Waiting,
        }

        /// <summary>True between a Running OnStart and the OnEnd (not serialized: a clone starts idle).</summary>
        internal bool isRunning;

        /// <summary>Logs why the node fails, with the node's type, and gives Status.Failure.</summary>
        protected Status LogFailure(string message)
        {
            UnityEngine.Debug.LogError($"{GetType().Name}: {message}");
            return Status.Failure;
        }
    }

    /// <summary>
    /// An action node: OnStart when entered; if it returns Running, OnUpdate once a frame from the next
    /// frame on until it returns something else; then OnEnd.
    /// </summary>
    [Serializable]
    public abstract class Action : Node
    {
        protected virtual Status OnStart() => Status.Running;
        protected virtual Status OnUpdate() => Status.Success;
        protected virtual void OnEnd() { }

        internal Status Start() => OnStart();
        internal Status Update() => OnUpdate();
        internal void End() => OnEnd();
    }

    /// <summary>A condition: checked as OnStart, IsTrue, OnEnd when the sequence reaches it.</summary>
    [Serializable]
    public abstract class Condition : Node
    {
        public virtual bool IsTrue() => true;
        public virtual void OnStart() { }
        public virtual void OnEnd() { }
    }
}
