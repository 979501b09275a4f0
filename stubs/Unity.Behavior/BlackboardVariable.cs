// Stand-in for Unity's Behavior package (Unity.Behavior): blackboard variables (BlackboardVariable, BlackboardVariable<T>), the values node ports and the agent's blackboard share.
using System;
using UnityEngine;

namespace Unity.Behavior
{
    /// <summary>A named value of the blackboard, or a node's own constant when it has no name.</summary>
    [Serializable]
    public abstract class BlackboardVariable
    {
        [SerializeField] private string m_Name = "";

        public string Name { get => m_Name; set => m_Name = value ?? ""; }
        public abstract Type Type { get; }
        public abstract object ObjectValue { get; set; }
        public override string ToString() => $"{Name} = {ObjectValue}";
    }

    [Serializable]
    public class BlackboardVariable<T> : BlackboardVariable
    {
        [SerializeField] private T m_Value;

        public BlackboardVariable() { }
        public BlackboardVariable(T value) { m_Value = value; }

        public virtual T Value
        {
            get => m_Value;
            set
            {
                bool changed = !ReferenceEquals(m_Value, value) && !Equals(m_Value, value);
                m_Value = value;
                if (changed) OnValueChanged?.Invoke();
            }
        }

        public override Type Type => typeof(T);

        public override object ObjectValue
        {
            get => m_Value;
            set => Value = value is null ? default : (T)value;
        }

        public event System.Action OnValueChanged;

        public static implicit operator T(BlackboardVariable<T> variable) => variable.Value;
    }
}
