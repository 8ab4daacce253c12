/*
 * Describes one arena participant: its body object, AI flag, elimination flag, duel tally, betting
 * and earnings values, and a trait slot that can be set once. The master is found lazily from the
 * body's CharacterBody and cached in a NonSerialized field, so serialized copies hold no master
 * and look it up again. Connection and alive checks build on that master. AI participants count as
 * connected without any master check, yet IsConnectedAndAlive still needs a master for them.
 */
using NS_KingModUtilities;
using RoR2;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_KingKombatArena
{
	/// <summary>
	/// How players / ai are interpretted for this gamemode
	/// </summary>
	[Serializable]
	public struct ParticipantData
	{
		public GameObject characterBodyGO;

		public bool isAi;
		public bool isDeadAndOutOfLives;

		[NonSerialized]
		private RoR2.CharacterMaster m_cachedCharacterMaster;

		public string m_bestMasterName;

		public int duelWins;
		public int duelTotal;

		public uint totalBetMoney;
		public float betMultiplier;

		public int traitIndex;
		public bool traitAssigned;
		public uint totalMoneyEarnt;

		public bool SetTraitIndex(int newIndex)
		{
			// The trait can be set only once; later calls return false and keep the first index.
			if (!traitAssigned)
			{
				traitIndex = newIndex;
				traitAssigned = true;
				return true;
			}
			return false;
		}

		public int GetTraitIndex()
		{
			if (traitAssigned)
			{
				return traitIndex;
			}
			return -1;
		}

		public bool HasTrait(String traitDBName)
		{
			return GetTraitIndex() == TraitBank.FindTraitIndex(traitDBName);
		}

		public CharacterMaster GetCharacterMaster()
		{
			// Only a found master is cached. Because this is a struct, the cache persists only
			// when the method is called on a stored variable, not on a copy.
			if (m_cachedCharacterMaster == null && characterBodyGO != null)
			{
				m_cachedCharacterMaster = characterBodyGO.GetComponent<CharacterBody>().master;
			}
			return m_cachedCharacterMaster;
		}

		public string GetBestMasterName()
		{
			return m_bestMasterName;
		}

		public bool IsConnected()
		{
			if(isAi)
			{
				return true;
			}

			return GetCharacterMaster() != null && GetCharacterMaster().playerCharacterMasterController.isConnected;
		}

		public bool IsConnectedAndAlive()
		{
			bool result = (GetCharacterMaster() != null && !isDeadAndOutOfLives);
			if (result)
			{
				result &= IsConnected();
			}
			return result;
		}

		public void AddDuelResult(bool isWin)
		{
			if (isWin)
			{
				duelWins++;
			}
			duelTotal++;
		}

		public int GetDuelWins() { return duelWins;  }

		public int GetDuelLosses() {  return GetDuelTotal() - GetDuelWins(); }

		public int GetDuelTotal() { return duelTotal; }

		public int GetLivesCount()
		{
			if(IsConnectedAndAlive() && GetCharacterMaster().GetBody() != null)
			{
				Inventory inventory = GetCharacterMaster().GetBody().inventory;
				if (inventory == null)
				{
					inventory = GetCharacterMaster().inventory;
				}

				// One life plus one per ExtraLife item, so 2 items gives 3. The body's inventory
				// is used first, and the master's when the body has none.
				return 1 + inventory.GetItemCount(RoR2Content.Items.ExtraLife);
			}
			return 0;
		}

		public float CalculateLoseChance()
		{
			if(GetDuelTotal() > 0)
			{
				// For 3 wins from 4 duels this gives 1 - 0.75 = 0.25. With no duels, both the win
				// and the lose chance are 0.5.
				return 1f - (((float)GetDuelWins() / (float)GetDuelTotal()));
			}
			return 0.5f;
		}

		public float CalculateWinChance()
		{
			return 1f - CalculateLoseChance();
		}
	}
}
