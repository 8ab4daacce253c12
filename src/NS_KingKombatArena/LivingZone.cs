using NS_KingModUtilities;
using RoR2;
using RoR2.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace NS_KingKombatArena
{
	/// <summary>
	/// Server-only killer for bodies that leave this trigger. m_lifeTimers and m_characterBodies
	/// are parallel lists: entry i in one belongs to entry i in the other, so every add and remove
	/// must touch both.
	/// </summary>
	public class LivingZone : MonoBehaviour
	{
		public const float DEATH_TIME_DELAY = 5f;

		private List<float> m_lifeTimers = new List<float>();

		private List<CharacterBody> m_characterBodies = new List<CharacterBody>();

		private void Update()
		{
			if (NetworkServer.active && m_lifeTimers.Count >= 1)
			{
				// Walks backwards so that RemoveAt(i) only shifts entries that have already been
				// visited this frame.
				for (int i = m_lifeTimers.Count - 1; i >= 0; i--)
				{
					MainPlugin.DebugWarning("index = " + i);
					// The upper bound is the current value, so the timer only ever falls and stops
					// at 0.
					m_lifeTimers[i] = Mathf.Clamp(m_lifeTimers[i] - Time.deltaTime, 0f, m_lifeTimers[i]);

					bool doRemoveCharacterBody = false;

					// if it has 0 time left, KILL IT!
					CharacterBody characterBody = m_characterBodies[i];
					if (characterBody != null)
					{
						if (m_lifeTimers[i] <= 0f)
						{
							doRemoveCharacterBody = true;
							MainPlugin.DebugLog("LivingZone(); Killing body; Outside long enough;" + characterBody.name);
							// The kill is credited to whoever last hit the body.
							characterBody.healthComponent.Suicide(characterBody.healthComponent.lastHitAttacker);
						}
						else if (characterBody.HasBuff(RoR2Content.Buffs.Immune)) // cleanup process (immune bodies are no longer tracked)
						{
							// Immune bodies are dropped from tracking without being killed.
							doRemoveCharacterBody = true;
						}
					}
					else
					{
						// A destroyed body leaves a null entry, which is removed here.
						doRemoveCharacterBody = true;
					}

					// cleanup process
					if (doRemoveCharacterBody)
					{
						m_characterBodies.RemoveAt(i);
						m_lifeTimers.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// The collider may sit on a child or a parent of the body's object, so both directions are
		/// searched.
		/// </summary>
		private CharacterBody FindCharacterBody(GameObject go)
		{
			CharacterBody result = go.GetComponentInChildren<CharacterBody>();

			if (result == null)
			{
				result = go.GetComponentInParent<CharacterBody>();
			}

			return result;
		}

		private void OnTriggerEnter(Collider other)
		{
			if (NetworkServer.active)
			{
				CharacterBody body = FindCharacterBody(other.gameObject);

				// if it's a player...
				if (body != null)
				{
					// if it has the entity in the list...
					int index = m_characterBodies.FindIndex(x => x == body);
					if (index != -1)
					{
						// remove it from 1) the list, and 2) the timers 3) show debug
						{
							m_characterBodies.RemoveAt(index);
							m_lifeTimers.RemoveAt(index);
							MainPlugin.DebugWarning("OnTriggerExit(); Body Back inside LivingZone; Death Avoided" + other.name);
						}
					}
				}
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (NetworkServer.active)
			{
				CharacterBody body = FindCharacterBody(other.gameObject);

				// if it's a body that isn't immune...
				if (body != null && !body.HasBuff(RoR2Content.Buffs.Immune))
				{
					{
						// add it to 1) the list, and 2) the timers, and 3) show debug message
						m_characterBodies.Add(body);
						// Each exit starts a new countdown, so a body dies 5 seconds after leaving
						// unless it re-enters first.
						m_lifeTimers.Add(DEATH_TIME_DELAY);
						MainPlugin.DebugWarning("OnTriggerExit(); Body Outside LivingZone; Death Maybe!? " + other.name);
					}
				}
			}
		}
	}
}
