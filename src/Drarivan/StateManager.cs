/*
 * Runs one active State at a time. Each Enter<T> leaves the current state, builds and initializes
 * the next one, enters it, and only then records it as current.
 */
using UnityEngine;
using System;

namespace Drarivan
{
    public abstract class State
    {
        public virtual void Enter() { }
        public virtual void Leave() { }
    }

    public class StateManager
    {
        public State currentState
        {
            get;
            private set;
        }

        public T Enter<T>() where T : State, new()
        {
            return this.Enter<T>(x => { });
        }

        public T Enter<T>(Action<T> initalizer) where T : State, new()
        {
            if (currentState != null)
            {
                currentState.Leave();
            }
            var it = new T();
            // The initializer runs before Enter, so setup values already exist when Enter reads
            // them. During Enter, currentState still names the state that was just left.
            initalizer(it);
            it.Enter();
            currentState = it;
            return it as T;
        }
    }
}
