// Stand-in for Unity's Behavior package (Unity.Behavior): BehaviorGraphAgent, which runs its nodes as one repeating sequence, and its blackboard (BlackboardReference).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Unity.Behavior
{
    /// <summary>
    /// The agent's blackboard: named variables. SetVariableValue creates a variable that is missing
    /// and otherwise sets the value of the same instance that node ports bound to it hold.
    /// </summary>
    [Serializable]
    public class BlackboardReference
    {
        [SerializeField] private List<BlackboardVariable> m_Variables = new List<BlackboardVariable>();

        /// <summary>Goes up when a variable is added, so the agent binds its nodes again.</summary>
        internal int version;

        public IReadOnlyList<BlackboardVariable> Variables => m_Variables;

        /// <summary>
        /// Sets the variable's value, creating a BlackboardVariable&lt;TValue&gt; named so if there is none.
        /// False when the variable exists with a type that cannot hold the value.
        /// </summary>
        public bool SetVariableValue<TValue>(string name, TValue value)
        {
            var existing = Find(name);
            if (existing == null)
            {
                m_Variables.Add(new BlackboardVariable<TValue>(value) { Name = name });
                version++;
                return true;
            }
            if (existing is BlackboardVariable<TValue> typed) { typed.Value = value; return true; }
            if (value is null ? !existing.Type.IsValueType : existing.Type.IsInstanceOfType(value))
            {
                existing.ObjectValue = value;
                return true;
            }
            return false;
        }

        public bool GetVariable(string name, out BlackboardVariable variable)
        {
            variable = Find(name);
            return variable != null;
        }

        public bool GetVariable<TValue>(string name, out BlackboardVariable<TValue> variable)
        {
            variable = Find(name) as BlackboardVariable<TValue>;
            return variable != null;
        }

        public bool GetVariableValue<TValue>(string name, out TValue value)
        {
            if (Find(name) is BlackboardVariable v && v.ObjectValue is TValue t) { value = t; return true; }
            value = default;
            return false;
        }

        internal BlackboardVariable Find(string name)
        {
            foreach (var v in m_Variables) if (v.Name == name) return v;
            return null;
        }
    }

    /// <summary>
    /// Runs a behavior graph in its plainest form: the nodes in <see cref="Nodes"/> as one sequence
    /// that repeats, ticked once a frame in Update.
    /// An Action is started when reached (OnStart); while it returns Running it gets OnUpdate once a
    /// frame, from the next frame on; when it returns Success or Failure it gets OnEnd. A Condition is
    /// checked when reached (OnStart, IsTrue, OnEnd). Success moves on to the next node in the same
    /// frame; a Failure or a false Condition sends the sequence back to the first node, which runs in
    /// the next frame; after the last node the sequence also starts again in the next frame.
    /// Before a pass starts (and whenever the blackboard gained variables), every BlackboardVariable
    /// field of a node that is null is bound to the blackboard variable of the field's name, and one
    /// that holds a named variable to the blackboard variable of that name, when the types fit.
    /// </summary>
    public class BehaviorGraphAgent : MonoBehaviour
    {
        /// <summary>The graph: the nodes in the order they run.</summary>
        public List<Node> Nodes = new List<Node>();

        [SerializeField] private BlackboardReference m_Blackboard = new BlackboardReference();

        private int _current;
        private int _boundVersion = -1;
        private int _boundNodeCount = -1;

        public BlackboardReference BlackboardReference => m_Blackboard;

        /// <summary>The node the sequence is at (running, or to run next).</summary>
        public Node CurrentNode => Nodes != null && _current < Nodes.Count ? Nodes[_current] : null;

        private void Update()
        {
            if (Nodes == null || Nodes.Count == 0) return;
            if (_current >= Nodes.Count) _current = 0;
            if (_current == 0 && !Nodes[0].isRunning) BindIfChanged();

            for (int steps = 0; steps < Nodes.Count; steps++)
            {
                Node node = Nodes[_current];
                Node.Status status = Tick(node);
                if (status == Node.Status.Running || status == Node.Status.Waiting) return;
                if (status != Node.Status.Success)
                {
                    _current = 0;
                    return;
                }
                _current++;
                if (_current >= Nodes.Count)
                {
                    _current = 0;
                    return;
                }
            }
        }

        private Node.Status Tick(Node node)
        {
            switch (node)
            {
                case Condition condition:
                {
                    condition.OnStart();
                    bool result = condition.IsTrue();
                    condition.OnEnd();
                    return result ? Node.Status.Success : Node.Status.Failure;
                }
                case Action action:
                {
                    Node.Status status;
                    if (!action.isRunning)
                    {
                        status = action.Start();
                        if (status == Node.Status.Running || status == Node.Status.Waiting)
                        {
                            action.isRunning = true;
                            return status;
                        }
                    }
                    else
                    {
                        status = action.Update();
                        if (status == Node.Status.Running || status == Node.Status.Waiting) return status;
                        action.isRunning = false;
                    }
                    action.End();
                    return status;
                }
                default:
                    return Node.Status.Success;
            }
        }

        private void BindIfChanged()
        {
            if (_boundVersion == m_Blackboard.version && _boundNodeCount == Nodes.Count) return;
            _boundVersion = m_Blackboard.version;
            _boundNodeCount = Nodes.Count;
            foreach (var node in Nodes)
            {
                if (node == null) continue;
                foreach (var field in PortFields(node.GetType()))
                {
                    var current = (BlackboardVariable)field.GetValue(node);
                    string name = current == null ? field.Name : current.Name;
                    if (string.IsNullOrEmpty(name)) continue;
                    var variable = m_Blackboard.Find(name);
                    if (variable != null && field.FieldType.IsInstanceOfType(variable)) field.SetValue(node, variable);
                }
            }
        }

        private static readonly Dictionary<Type, FieldInfo[]> PortFieldCache = new Dictionary<Type, FieldInfo[]>();

        private static FieldInfo[] PortFields(Type type)
        {
            lock (PortFieldCache)
            {
                if (PortFieldCache.TryGetValue(type, out var cached)) return cached;
                var list = new List<FieldInfo>();
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (typeof(BlackboardVariable).IsAssignableFrom(f.FieldType)) list.Add(f);
                return PortFieldCache[type] = list.ToArray();
            }
        }
    }
}
