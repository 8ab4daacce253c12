// Stand-in for the game's Inventory (item stacks, acquisition order, one equipment slot with charges) and EquipmentSlot.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class Inventory : NetworkBehaviour
    {
        private int[] itemStacks = new int[0];
        public readonly List<ItemIndex> itemAcquisitionOrder = new List<ItemIndex>();

        public EquipmentIndex currentEquipmentIndex { get; private set; } = EquipmentIndex.None;
        public byte equipmentCharges { get; private set; }
        public float equipmentCooldownTimer { get; internal set; }
        /// <summary>
        /// Always 0 in this stub, which holds a single equipment; the game's Inventory keeps
        /// several equipment slots and can switch the active one.
        /// </summary>
        public byte activeEquipmentSlot => 0;

        /// <summary>
        /// The game's Inventory raises its onInventoryChanged event here; this stub has no such
        /// event and only calls OnInventoryChanged on the master's body, when there is one.
        /// </summary>
        private void Changed()
        {
            GetComponent<CharacterMaster>()?.GetBody()?.OnInventoryChanged();
        }

        public int GetItemCount(ItemIndex itemIndex) => itemIndex >= 0 && (int)itemIndex < itemStacks.Length ? itemStacks[(int)itemIndex] : 0;
        public int GetItemCount(ItemDef itemDef) => itemDef ? GetItemCount(itemDef.itemIndex) : 0;

        public void GiveItem(ItemIndex itemIndex, int count = 1)
        {
            if (!NetworkServer.active || itemIndex < 0 || count <= 0)
                return;
            if (itemStacks.Length < ItemCatalog.itemCount)
                Array.Resize(ref itemStacks, ItemCatalog.itemCount);
            if ((int)itemIndex >= itemStacks.Length)
                return;
            if (itemStacks[(int)itemIndex] == 0)
                itemAcquisitionOrder.Add(itemIndex);
            itemStacks[(int)itemIndex] += count;
            Changed();
        }
        public void GiveItem(ItemDef itemDef, int count = 1) => GiveItem(itemDef ? itemDef.itemIndex : ItemIndex.None, count);

        public void RemoveItem(ItemIndex itemIndex, int count = 1)
        {
            int have = GetItemCount(itemIndex);
            if (!NetworkServer.active || have == 0 || count <= 0)
                return;
            itemStacks[(int)itemIndex] = Math.Max(0, have - count);
            if (itemStacks[(int)itemIndex] == 0)
                itemAcquisitionOrder.Remove(itemIndex);
            Changed();
        }
        public void RemoveItem(ItemDef itemDef, int count = 1) => RemoveItem(itemDef ? itemDef.itemIndex : ItemIndex.None, count);

        public void SetEquipmentIndex(EquipmentIndex newEquipmentIndex)
        {
            if (!NetworkServer.active || currentEquipmentIndex == newEquipmentIndex)
                return;
            currentEquipmentIndex = newEquipmentIndex;
            equipmentCharges = 1;
            equipmentCooldownTimer = 0f;
            Changed();
        }

        /// <summary>
        /// The slot argument is ignored here, since the stub has only one equipment slot.
        /// </summary>
        public void RestockEquipmentCharges(byte slot, int amount)
        {
            if (!NetworkServer.active || currentEquipmentIndex == EquipmentIndex.None)
                return;
            equipmentCharges = (byte)Mathf.Min(equipmentCharges + amount, GetEquipmentSlotMaxCharges());
            if (equipmentCharges >= GetEquipmentSlotMaxCharges())
                equipmentCooldownTimer = 0f;
        }

        public int GetEquipmentSlotMaxCharges() => 1 + GetItemCount(ItemCatalog.FindItemIndex("EquipmentMagazine"));

        internal void DeductEquipmentCharge()
        {
            if (equipmentCharges == 0)
                return;
            equipmentCharges--;
            if (equipmentCooldownTimer <= 0f)
                equipmentCooldownTimer = EquipmentCatalog.GetEquipmentDef(currentEquipmentIndex)?.cooldown ?? 0f;
        }
    }

    public class EquipmentSlot : NetworkBehaviour
    {
        public CharacterBody characterBody => GetComponent<CharacterBody>();
        public Inventory inventory => characterBody ? characterBody.inventory : null;
        public byte activeEquipmentSlot => inventory ? inventory.activeEquipmentSlot : (byte)0;
        public EquipmentIndex equipmentIndex => inventory ? inventory.currentEquipmentIndex : EquipmentIndex.None;
        public int stock => inventory ? inventory.equipmentCharges : 0;
        public int maxStock => inventory ? inventory.GetEquipmentSlotMaxCharges() : 0;

        private void FixedUpdate()
        {
            var inv = inventory;
            if (!NetworkServer.active || !inv || inv.equipmentCharges >= maxStock || equipmentIndex == EquipmentIndex.None)
                return;
            inv.equipmentCooldownTimer -= Time.fixedDeltaTime;
            if (inv.equipmentCooldownTimer <= 0f)
            {
                inv.equipmentCooldownTimer = 0f;
                inv.RestockEquipmentCharges(activeEquipmentSlot, 1);
                if (inv.equipmentCharges < maxStock)
                    inv.equipmentCooldownTimer = EquipmentCatalog.GetEquipmentDef(equipmentIndex).cooldown;
            }
        }

        public bool ExecuteIfReady() => On.RoR2.EquipmentSlot.Invoke_ExecuteIfReady(self => self.ExecuteIfReadyPlain(), this);
        private bool ExecuteIfReadyPlain()
        {
            if (equipmentIndex == EquipmentIndex.None || stock <= 0)
                return false;
            Execute();
            return true;
        }

        public void Execute() => On.RoR2.EquipmentSlot.Invoke_Execute(self => self.ExecuteServer(), this);
        private void ExecuteServer()
        {
            if (!NetworkServer.active || !PerformEquipmentAction(EquipmentCatalog.GetEquipmentDef(equipmentIndex)))
                return;
            inventory.DeductEquipmentCharge();
        }

        // Equipment effects the stand-in knows; any other equipment is used up without effect.
        private bool PerformEquipmentAction(EquipmentDef equipmentDef)
        {
            if (!equipmentDef)
                return false;
            var body = characterBody;
            switch (equipmentDef.name)
            {
                case "Fruit":
                    body.healthComponent.HealFraction(0.5f, default);
                    break;
                case "Cleanse":
                    Util.CleanseBody(body, true, false, false, true, true, false);
                    break;
            }
            return true;
        }
    }
}
