// Stand-in for the game's players and chat (RoR2.NetworkUser, PlayerCharacterMasterController, Chat): who plays,
// which master each one drives, lunar coins; chat lines are kept and printed to the console.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class NetworkUser : NetworkBehaviour
    {
        private static readonly List<NetworkUser> instancesList = new List<NetworkUser>();
        public static readonly ReadOnlyCollection<NetworkUser> readOnlyInstancesList = instancesList.AsReadOnly();

        public string userName;
        public GameObject masterObject;
        public Rewired.Player inputPlayer = new Rewired.Player();
        public uint lunarCoins { get; private set; }

        public CharacterMaster master => masterObject != null ? masterObject.GetComponent<CharacterMaster>() : null;

        private void OnEnable()
        {
            instancesList.Add(this);
        }

        private void OnDisable()
        {
            instancesList.Remove(this);
        }

        public void AwardLunarCoins(uint count)
        {
            lunarCoins += count;
        }
    }

    public class PlayerCharacterMasterController : MonoBehaviour
    {
        private static readonly List<PlayerCharacterMasterController> instancesList = new List<PlayerCharacterMasterController>();
        public static readonly ReadOnlyCollection<PlayerCharacterMasterController> instances = instancesList.AsReadOnly();
        private static bool s_inputEnabled;

        public NetworkUser networkUser;
        private CharacterMaster _master;
        private CharacterBody body;

        public CharacterMaster master => _master != null ? _master : (_master = GetComponent<CharacterMaster>());
        public bool isConnected => networkUser != null;

        private void OnEnable()
        {
            instancesList.Add(this);
        }

        private void OnDisable()
        {
            instancesList.Remove(this);
        }

        // Called once when the game starts up; the stand-in's controllers read the keyboard only after it ran.
        public static void Init() => On.RoR2.PlayerCharacterMasterController.Invoke_Init(() => s_inputEnabled = true);

        private void Update() => On.RoR2.PlayerCharacterMasterController.Invoke_Update(s => s.UpdatePlain(), this);

        private void UpdatePlain()
        {
            body = master != null ? master.GetBody() : null;
        }

        private void FixedUpdate() => On.RoR2.PlayerCharacterMasterController.Invoke_FixedUpdate(s => s.FixedUpdatePlain(), this);

        // A local player's WASD keys move the body; Space jumps.
        private void FixedUpdatePlain()
        {
            body = master != null ? master.GetBody() : null;
            if (!s_inputEnabled || body == null || body.inputBank == null || networkUser == null || !networkUser.isLocalPlayer)
                return;
            // Keys map straight onto the world x and z axes, while the game turns player input
            // relative to the camera.
            float x = (Input.GetKey(KeyCode.D) ? 1f : 0f) - (Input.GetKey(KeyCode.A) ? 1f : 0f);
            float z = (Input.GetKey(KeyCode.W) ? 1f : 0f) - (Input.GetKey(KeyCode.S) ? 1f : 0f);
            body.inputBank.moveVector = new Vector3(x, 0f, z).normalized;
            body.inputBank.jump.PushState(Input.GetKey(KeyCode.Space));
        }
    }

    public static class Chat
    {
        public abstract class ChatMessageBase
        {
            public abstract string ConstructChatString();
        }

        public class SimpleChatMessage : ChatMessageBase
        {
            public string baseToken;
            public string[] paramTokens;

            public override string ConstructChatString()
                => paramTokens == null || paramTokens.Length == 0 ? baseToken : string.Format(baseToken, paramTokens);
        }

        private static readonly List<string> log = new List<string>();
        public static readonly ReadOnlyCollection<string> readOnlyLog = log.AsReadOnly();

        // The host is the only peer, so a broadcast lands in its own chat.
        public static void SendBroadcastChat(ChatMessageBase message)
        {
            AddMessage(message.ConstructChatString());
        }

        public static void AddMessage(string message)
        {
            log.Add(message);
            Console.WriteLine("[chat] " + Regex.Replace(message ?? "", "<[^>]*>", ""));
        }
    }
}
