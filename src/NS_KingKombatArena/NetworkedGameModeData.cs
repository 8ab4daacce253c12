/*
 * Holds a serializable snapshot of arena match state (rules, round timer, round number, state
 * name, participants, duel pairing and skip requests) and answers questions about it.
 * participantDataDuelIndexes maps duel slots 0 and 1 to indexes in participantDatas. The Access
 * methods return refs, so callers can change entries in place, while GetDuelingParticipantData
 * returns a copy. Phase checks compare currentStateDisplayName against fixed display strings.
 * Because this is a struct, methods that change fields, such as Init and the skip-request methods,
 * only affect the stored value when called on a variable or field, not on a copy.
 */
using HG;
using NS_KingModUtilities;
using RoR2;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_KingKombatArena
{
	[Serializable]
	public struct NetworkedGameModeData// see ROR2/Scripts/NetworkedCharacterSelectManager for a reference
	{
		public bool isBuiltAndReady;

		[SerializeField]
		public KombatArenaRules m_cachedKombatArenaRules;

		public float currentRoundTime;
		public float currentRoundTimeRatio; 

		public int currentRound;
		public string currentStateDisplayName;

		// Skip request data example buffer
		private SkipRequest[] skipRequests;

		// participant data
		public ParticipantData[] participantDatas;

		// particiapnt indexes involved in dueling
		public int[] participantDataDuelIndexes;

		public int lastWinnerParticipantDataIndex;

		public void Init()
		{
			// Skip requests are only reset when absent, so a repeated Init keeps requests already
			// recorded, while the last winner is always reset to -1, meaning none yet.
			if(skipRequests == null)
			{
				ResetSkipRequests();
			}
			lastWinnerParticipantDataIndex = -1;
		}

		public bool IsInPeaceRound()
		{
			// The comparison is inclusive: with peaceRounds 2, round 2 is still a peace round and
			// round 3 is not.
			return currentRound <= m_cachedKombatArenaRules.peaceRounds; // ain't too pretty...
		}

		public int FindParticipantDataIndex(CharacterMaster characterMaster)
		{
			if (participantDatas != null)
			{
				for (int i = 0; i < participantDatas.Length; ++i)
				{
					// Matches by master reference and returns the first hit, or -1 when the array
					// is null or nothing matches.
					if (participantDatas[i].GetCharacterMaster() == characterMaster)
					{
						return i;
					}
				}
			}
			return -1;
		}

		public ref ParticipantData AccessParticipantData(CharacterMaster characterMaster)
		{
			// A -1 from the search is passed on unchanged, so the master must be in
			// participantDatas.
			int index = FindParticipantDataIndex(characterMaster);
			return ref AccessParticipantData(index);
		}

		public ref ParticipantData AccessParticipantData(int index)
		{
			return ref participantDatas[index];
		}

		public ref ParticipantData AccessDuelingParticipantData(int index)
		{
			// index here is a duel slot (0 or 1), not a participant index.
			return ref participantDatas[participantDataDuelIndexes[index]];
		}

		public ParticipantData GetDuelingParticipantData(int index)
		{
			return participantDatas[participantDataDuelIndexes[index]];
		}

		public bool HasDueledPreviously()
		{
			return participantDataDuelIndexes != null && participantDataDuelIndexes.Length > 0;
		}

		public int GetCharacterDuelingIndex(CharacterMaster characterMasterToCheck)
		{
			if (participantDatas != null && participantDatas.Length > 0)
			{
				if (participantDataDuelIndexes != null && participantDataDuelIndexes.Length > 0)
				{
					// Only slots 0 and 1 are checked, so once the duel index array is non-empty it
					// must hold at least two entries.
					for (int i = 0; i < 2; ++i)
					{
						if (GetDuelingParticipantData(i).GetCharacterMaster() == characterMasterToCheck)
						{
							return i;
						}
					}
				}
			}
			return -1;
		}

		public bool IsCharacterDueling(CharacterMaster characterMasterToCheck)
		{
			if (GetCharacterDuelingIndex(characterMasterToCheck) != -1)
			{
				return true;
			}
			return false;
		}

		public ref ParticipantData AccessOtherCharacterDueling(CharacterMaster characterMaster)
		{
			// Builds [0, 1], removes the given master's slot and returns the slot that is left.
			// For example, a master in slot 1 leaves [0], which gives the opponent. The master
			// must be dueling, since a -1 slot cannot be removed.
			var list = new List<int>();
			for (int i = 0; i < 2; ++i)
			{
				list.Add(i);
			}

			list.RemoveAt(GetCharacterDuelingIndex(characterMaster));
			return ref AccessDuelingParticipantData(list[0]);
		}

		public bool IsDueling()
		{
			// Both duel checks also require a duel pairing to exist, so a matching state name
			// alone is not enough.
			return currentStateDisplayName == "Dueling" && participantDataDuelIndexes != null && participantDataDuelIndexes.Length > 0;
		}

		public bool IsPreparingDuel()
		{
			return currentStateDisplayName == "Duel Preparation" && participantDataDuelIndexes != null && participantDataDuelIndexes.Length > 0;
		}

		public bool IsPreparingFarm()
		{
			return currentStateDisplayName == "Farming Preparation";
		}

		public bool IsFarming()
		{
			return currentStateDisplayName == "Farming";
		}

		//Skipping functions
		public bool HasRequestedSkip(GameObject characterMasterGO)
		{
			// Lazily creates the empty array so that the loop below works before Init has run.
			if(skipRequests == null)
			{
				ResetSkipRequests();
			}

			foreach (var skipRequest in skipRequests)
			{
				if (skipRequest.characterMasterGO == characterMasterGO)
				{
					return true;
				}
			}
			return false;
		}

		public void AddSkipRequest(in SkipRequest newSkipRequest)
		{
			// There is no duplicate check here, so every call adds one to GetSkipRequestCount.
			HG.ArrayUtils.ArrayAppend<SkipRequest>(ref this.skipRequests, in newSkipRequest);
		}

		public void ResetSkipRequests()
		{
			// An empty array rather than null, so the other skip methods can iterate it directly.
			this.skipRequests = new SkipRequest[0];
		}

		// check if player is dead and if they are and/or left
		public int GetNumberOfAliveHumans()
		{
			int count = 0;
			foreach(var participantData in participantDatas)
			{
				// Only connected, alive, non-AI participants are counted.
				if(participantData.IsConnectedAndAlive() && !participantData.isAi)
				{
					++count;
				}
			}
			return count;
		}

		public int GetSkipRequestCount()
		{
			if(skipRequests != null)
			{
				return skipRequests.Length;
			}
			return 0;
		}

		public float GetTimeSpentInDuelRound()
		{
			if(IsDueling())
			{
				// Treats currentRoundTime as the time remaining. For example, a limit of 60 with
				// 45 remaining gives 15 spent. Outside a duel the result is 0.
				return m_cachedKombatArenaRules.duelTimeLimit - currentRoundTime;
			}
			return 0f;
		}

		public float GetCountdownInDuelRound()
		{
			// For example, immunity 5 with 3 spent gives 2. The value goes negative once immunity
			// has passed, and outside a duel it equals the full immunity time.
			return (m_cachedKombatArenaRules.duelStartImmunityTime - GetTimeSpentInDuelRound());
		}

		public bool IsIntroDuelActive()
		{
			// True during the first DUEL_INTRO_TIME seconds of the round, while the remaining time
			// is still above the limit minus the intro length.
			return currentRoundTime > m_cachedKombatArenaRules.duelTimeLimit - DuelIntroCamera.DUEL_INTRO_TIME;
		}

		public bool IsOnlyAILeft()
		{
			bool isAnyHumanAlive = false;
			foreach (var participantData in participantDatas)
			{
				if (participantData.IsConnectedAndAlive())
				{
					if (participantData.isAi == false)
					{
						isAnyHumanAlive = true;
					}
				}
			}
			// Also true when participantDatas is empty, since no human is found alive.
			return !isAnyHumanAlive;
		}

		public ref ParticipantData AccessWorstParticipantData() // least money earnt among those still alive
		{
			// Starting at UInt32.MaxValue lets any alive entry below it take the slot, and the
			// strict comparison keeps the earliest index on ties. At least one participant must be
			// connected and alive, or the -1 index reaches the array access.
			uint lowestAmount = UInt32.MaxValue;
			int lowestIndex = -1;
			for (int i = 0; i < participantDatas.Length; ++i)
			{
				if (participantDatas[i].IsConnectedAndAlive())
				{
					if (participantDatas[i].totalMoneyEarnt < lowestAmount)
					{
						lowestAmount = participantDatas[i].totalMoneyEarnt;
						lowestIndex = i;
					}
				}
			}
			return ref AccessParticipantData(lowestIndex);
		}

		public ref ParticipantData AccessBestParticipantData()
		{
			uint highestAmount = UInt32.MinValue;
			int highestIndex = -1;
			for (int i = 0; i < participantDatas.Length; ++i)
			{
				if (participantDatas[i].IsConnectedAndAlive())
				{
					// The first alive participant is always taken, even at 0 earned. Ties keep the
					// earliest index.
					if (highestIndex == -1 || participantDatas[i].totalMoneyEarnt > highestAmount)
					{
						highestAmount = participantDatas[i].totalMoneyEarnt;
						highestIndex = i;
					}
				}
			}
			return ref AccessParticipantData(highestIndex);
		}
	}
}
