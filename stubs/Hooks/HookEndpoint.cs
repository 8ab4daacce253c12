// Stand-in support for the On.* hook stand-ins: keeps the hooks added to one game method and
// builds the chain that the game stand-in's method runs through. Not part of any real library.
using System;
using System.Collections.Generic;

namespace HookStandIn
{
    public sealed class HookEndpoint<THook, TOrig> where THook : Delegate where TOrig : Delegate
    {
        private readonly List<THook> m_hooks = new List<THook>();

        public void Add(THook hook)
        {
            if (hook != null)
                m_hooks.Add(hook);
        }

        public void Remove(THook hook)
        {
            int index = m_hooks.LastIndexOf(hook);
            if (index >= 0)
                m_hooks.RemoveAt(index);
        }

        /// <summary>
        /// Wraps orig in every hook; the hook added last is outermost, so it runs first.
        /// bind(hook, next) returns an orig-shaped delegate that calls hook with next as its orig.
        /// </summary>
        public TOrig Chain(TOrig orig, Func<THook, TOrig, TOrig> bind)
        {
            TOrig chain = orig;
            foreach (THook hook in m_hooks.ToArray())
                chain = bind(hook, chain);
            return chain;
        }
    }
}
