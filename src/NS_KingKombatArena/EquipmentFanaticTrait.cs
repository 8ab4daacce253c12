/*
 * Gives the trait's body a chance to get one equipment charge back after each equipment use. A
 * server-only hook on EquipmentSlot.Execute, added on enable and removed on disable, lets the
 * original activation finish and then rolls for the refund.
 */
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.Networking;
using R2API;
using RoR2;
using RoR2.Skills;
using MonoMod.Cil;
using LogLevel = BepInEx.Logging.LogLevel;
using NS_KingModUtilities;

namespace NS_KingKombatArena
{
    public class EquipmentFanaticTrait : Trait
    {
        private const float m_procChance = 0.20f;
        public EquipmentFanaticTrait()
        {
            m_displayName = "Refreshing Equipment";
            m_description = $"Whenever you use equipment, you have a %{KingUtil.MultToPercent(m_procChance).ToString("n0")} chance to gain 1 charge back." + "\n" +
                MainPlugin.ColorText("Affected by luck.", "#03f4fc");

            m_spriteIcon = KingKombatArenaAssets.EquipmentFanaticTraitIcon;
        }

        public override void OnTraitEnabled(CharacterBody characterBody)
        {
            base.OnTraitEnabled(characterBody);
            if (NetworkServer.active)
            {
                On.RoR2.EquipmentSlot.Execute += EquipmentSlot_Execute_Hook;
            }
        }

        private void EquipmentSlot_Execute_Hook(On.RoR2.EquipmentSlot.orig_Execute orig, EquipmentSlot self)
        {
            // Rolling after the original means the refund follows the activation rather than
            // replacing it.
            orig.Invoke(self);
            if(self.characterBody != null && m_characterBody != null)
            {
                // Util.CheckRoll takes a chance on a 0–100 scale plus the master whose luck
                // adjusts the roll, hence the percent conversion of 0.2.
                if(self.characterBody == m_characterBody && Util.CheckRoll(KingUtil.MultToPercent(m_procChance), m_characterBody.master))
                {
                    // One charge is restored to whichever slot is active at this point.
                    self.characterBody.inventory.RestockEquipmentCharges(self.activeEquipmentSlot, 1);
                }
            }
        }

        public override void OnTraitDisabled()
        {
            base.OnTraitDisabled();
            if (NetworkServer.active)
            {
                On.RoR2.EquipmentSlot.Execute -= EquipmentSlot_Execute_Hook;
            }
        }
    }
}
