using NS_KingKombatArena;
using NS_KingModUtilities;
using System;

namespace KingKombatArena_Data
{
    /// <summary>
    /// The arena's state machine. Every state it creates gets the arena instance before its OnEnter.
    /// </summary>
    public class KombatArenaStateMachine : BaseStateMachine
    {
        private KombatArenaInstance m_kombatArenaInstance;

        public KombatArenaStateMachine(KombatArenaInstance kombatArenaInstance)
        {
            m_kombatArenaInstance = kombatArenaInstance;
        }

        public override BaseState InstantiateState(Type stateType)
        {
            BaseState state = base.InstantiateState(stateType);
            (state as KombatArenaBaseState)?.SetKombatArenaInstance(m_kombatArenaInstance);
            return state;
        }
    }
}
