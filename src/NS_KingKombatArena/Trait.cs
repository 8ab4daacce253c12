/*
 * Defines the common shape of a trait and a static registry holding one instance of each trait
 * type. Each trait carries display text, an icon and a BuffDef built by ConstructBuff.
 * OnTraitEnabled stores the owning body and, on the server, adds that buff. Subclasses override
 * the enable, disable, update and description methods to add their own hooks and state.
 * TraitBank.BuildBank fills the registry in a fixed order and registers every buff; after that,
 * lookups work by index or by type name.
 */
using R2API;
using RoR2;
using System.Collections.Generic;
using System;
using NS_KingModUtilities;
using RoR2.UI;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine;
using RoR2.EntityLogic;
using EntityStates;
using RoR2.Networking;
using UnityEngine.AddressableAssets;

namespace NS_KingKombatArena
{
    public abstract class Trait
    {
        protected string m_displayName;
        protected string m_description;
        protected Sprite m_spriteIcon;
        /// <summary>
        /// Set by ConstructBuff or SetBuffDef. OnTraitEnabled adds it to the body, so it needs to
        /// be set before a trait is enabled.
        /// </summary>
        BuffDef m_buffDef;

        /// <summary>
        /// The owner, set in OnTraitEnabled; subclass hooks compare against it to pick out the
        /// owner's damage or skills.
        /// </summary>
        protected CharacterBody m_characterBody;

        public string GetDBName()
        {
            // The runtime class name is the key that FindTraitIndex and the ban check compare
            // against.
            return this.GetType().Name;
        }
        public string GetDisplayName()
        {
            return m_displayName;
        }
        public string GetDescription()
        {
            return m_description;
        }
        public Sprite GetSpriteIcon()
        {
            return m_spriteIcon;
        }
        public BuffDef GetBuffDef()
        {
            return m_buffDef;
        }

        /// <summary>
        /// Base text only; subclasses add live state such as cooldowns or stack counts.
        /// </summary>
        public virtual string GetDynamicDescription()
        {
            return m_description;
        }

        public virtual BuffDef ConstructBuff()
        {
            var buff = ScriptableObject.CreateInstance<BuffDef>();
            // A non-stacking, non-debuff buff that uses the trait icon, so the owner shows one
            // icon for the trait.
            buff.canStack = false;
            buff.isDebuff = false;
            buff.iconSprite = GetSpriteIcon();
            buff.buffColor = Color.white;
            SetBuffDef(buff);
            return m_buffDef;
        }
        public void SetBuffDef(BuffDef newBuffDef)
        {
            m_buffDef = newBuffDef;
        }

        public virtual void OnTraitEnabled(CharacterBody characterBody)
        {
            m_characterBody = characterBody;

            if (NetworkServer.active)
            {
                m_characterBody.AddBuff(m_buffDef);
            }
        }
        public virtual void OnTraitDisabled()
        {

        }
        public virtual void OnUpdate()
        {

        }
    }
    public static class TraitBank
    {
        /// <summary>
        /// A trait's position in this array is what GetTrait and FindTraitIndex use, so the order
        /// in BuildBank sets every index.
        /// </summary>
        public static DynamicArray<Trait> Traits = new DynamicArray<Trait>();
        public static List<BuffDef> TraitBuffDefs = new List<BuffDef>();

        /// <summary>
        /// Each call adds another full set of trait instances and buff defs.
        /// </summary>
        public static void BuildBank()
        {
            Traits.AddElement(new CapitalistTrait());
            Traits.AddElement(new LifestealTrait());
            Traits.AddElement(new GamblerTrait());
            Traits.AddElement(new EvasiveTrait());
            Traits.AddElement(new RegenerativeTrait());
            Traits.AddElement(new CoupDeGraceTrait());
            Traits.AddElement(new WinStreakerTrait());
            Traits.AddElement(new HeartOfMidasTrait());
            Traits.AddElement(new MultiStrikeTrait());
            Traits.AddElement(new EquipmentFanaticTrait());
            Traits.AddElement(new UnstableSkillTrait());
            Traits.AddElement(new CutDownTrait());
            Traits.AddElement(new LastStandTrait());
            Traits.AddElement(new DuelistTrait());
            Traits.AddElement(new ReactiveShellTrait());

            int count = Traits.GetCount();
            for (int i = 0; i < count; i++)
            {
                var buffDef = Traits.AccessElement(i).ConstructBuff();
                TraitBuffDefs.Add(buffDef);
                // Registers each BuffDef through R2API's ContentAddition; TraitBuffDefs keeps them
                // in the same order as Traits.
                ContentAddition.AddBuffDef(buffDef);
            }
        }

        public static Trait GetTrait(int index)
        {
            if (index >= 0 && index < Traits.GetCount())
            {
                return Traits.AccessElement(index);
            }
            // Out-of-range indices, including -1 from FindTraitIndex, return null.
            return null;
        }

        public static int FindTraitIndex(string traitDBName)
        {
            int count = Traits.GetCount();
            for (int i = 0; i < count; i++)
            {
                if (Traits.AccessElement(i).GetDBName() == traitDBName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetRandomTraitIndex(bool includeBanned)
        {
            List<int> candidateIndices = new List<int>();
            for (int i = 0; i < Traits.GetCount(); i++)
            {
                // includeBanned keeps every trait; otherwise traits named in the ban list are left
                // out.
                if (!Bans.IsTraitBanned(TraitBank.GetTrait(i).GetDBName(), Bans.GetBannedTraitsList()) || includeBanned)
                {
                    candidateIndices.Add(i);
                }
            }

            // Integer Random.Range leaves out the upper bound, so each candidate is equally
            // likely. The indexing needs at least one candidate.
            return candidateIndices[UnityEngine.Random.Range(0, candidateIndices.Count)];
        }
    }
}
