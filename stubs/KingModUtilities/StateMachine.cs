// Working replacement for the maker's utility library (NS_KingModUtilities): the state machine the mode's states run on.
using System;
using UnityEngine;

namespace NS_KingModUtilities
{
    public interface IState
    {
        void OnEnter();
        void OnUpdate();
        void OnExit();
        void OnGUI();
    }

    public abstract class BaseState : IState
    {
        protected internal BaseStateMachine m_parent;
        /// <summary>
        /// Seconds spent in this state since its OnEnter.
        /// </summary>
        protected internal float m_stateTime;

        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }
        public virtual void OnGUI() { }
    }

    /// <summary>
    /// One current state; a transition runs the old state's OnExit, then the new one's OnEnter, at once.
    /// </summary>
    public class BaseStateMachine
    {
        BaseState m_currentState;

        public virtual BaseState InstantiateState(Type stateType)
        {
            BaseState state = (BaseState)Activator.CreateInstance(stateType);
            state.m_parent = this;
            return state;
        }

        public void GoToState(Type stateType, bool debug = false)
        {
            GoToState(InstantiateState(stateType), debug);
        }

        public void GoToState(BaseState newState, bool debug = false)
        {
            if (debug)
            {
                MainPlugin.DebugLog("GoToState(): " + m_currentState?.GetType().Name + " -> " + newState.GetType().Name);
            }
            m_currentState?.OnExit();
            m_currentState = newState;
            newState.m_parent = this;
            newState.m_stateTime = 0f;
            newState.OnEnter();
        }

        public bool IsInState(Type stateType)
        {
            return m_currentState != null && m_currentState.GetType() == stateType;
        }

        public BaseState GetCurrentState()
        {
            return m_currentState;
        }

        public void Update()
        {
            if (m_currentState != null)
            {
                m_currentState.m_stateTime += Time.deltaTime;
                m_currentState.OnUpdate();
            }
        }
    }
}
