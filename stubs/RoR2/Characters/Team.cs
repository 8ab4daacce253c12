// Stand-in for the game's teams: TeamComponent (a body's team) and TeamManager (team levels).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class TeamComponent : NetworkBehaviour
    {
        private static readonly List<TeamComponent> members = new List<TeamComponent>();
        public TeamIndex teamIndex = TeamIndex.None;
        public CharacterBody body => GetComponent<CharacterBody>();

        public static System.Collections.ObjectModel.ReadOnlyCollection<TeamComponent> GetTeamMembers(TeamIndex teamIndex) => members.FindAll(m => m.teamIndex == teamIndex).AsReadOnly();

        private void OnEnable() => members.Add(this);
        private void OnDisable() => members.Remove(this);
        private void Start() => SetupIndicator();

        private void SetupIndicator() => On.RoR2.TeamComponent.Invoke_SetupIndicator(self => self.SetupIndicatorPlain(), this);
        private void SetupIndicatorPlain()
        {
            indicatorShown = teamIndex == TeamIndex.Player && body && body.master && !body.master.playerCharacterMasterController;
        }

        public bool indicatorShown { get; private set; }
    }

    public class TeamManager : MonoBehaviour
    {
        private static TeamManager s_instance;
        private readonly uint[] teamLevels = { 1, 1, 1, 1, 1 };

        /// <summary>
        /// In this stub, the first read builds a TeamManager on a new GameObject. In the game, the
        /// instance is set by the TeamManager that the run spawns, and reads before that give null.
        /// </summary>
        public static TeamManager instance => s_instance ? s_instance : s_instance = new GameObject("TeamManager").AddComponent<TeamManager>();

        public uint GetTeamLevel(TeamIndex teamIndex) => teamIndex >= 0 && teamIndex < TeamIndex.Count ? teamLevels[(int)teamIndex] : 1u;

        public void SetTeamLevel(TeamIndex teamIndex, uint newLevel)
        {
            if (!NetworkServer.active || teamIndex < 0 || teamIndex >= TeamIndex.Count)
                return;
            teamLevels[(int)teamIndex] = newLevel < 1 ? 1 : newLevel;
            foreach (var member in TeamComponent.GetTeamMembers(teamIndex))
                member.body?.RecalculateStats();
        }
    }
}
