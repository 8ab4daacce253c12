namespace NS_KingKombatArena
{
    /// <summary>
    /// Event ids of the mode's sound bank (kombatarena_soundbank.bnk). Each id is the sound
    /// engine's own short id for the event name: the 32-bit FNV-1 hash of the lower-cased name.
    /// 0 is no event, which the music calls use to stop the current music.
    /// </summary>
    public static class KombatArenaSounds
    {
        // Music
        public const uint ka_lobby_music_loop = 3970526973u;
        public const uint ka_duel_arena_music = 4089840442u;
        public const uint ka_duel_intro_anthem = 2184074915u;

        // Announcer
        public const uint ka_announcer_preduel = 289759833u;
        public const uint ka_announcer_duelintro = 1795261608u;
        public const uint ka_announcer_duelstart = 2140974938u;
        public const uint ka_announcer_duel_countdown_1 = 1719195710u;
        public const uint ka_announcer_duel_countdown_2 = 1719195709u;
        public const uint ka_announcer_duel_countdown_3 = 1719195708u;
        public const uint ka_announcer_duel_countdown_4 = 1719195707u;
        public const uint ka_announcer_duel_countdown_5 = 1719195706u;
        public const uint ka_announcer_duel_countdown_6 = 1719195705u;
        public const uint ka_announcer_duel_countdown_7 = 1719195704u;
        public const uint ka_announcer_duel_countdown_8 = 1719195703u;
        public const uint ka_announcer_duel_countdown_9 = 1719195702u;
        public const uint ka_announcer_duel_countdown_10 = 2386323882u;
        public const uint ka_announcer_duel_ko = 3842306503u;
        public const uint ka_announcer_duel_timeout = 3136862346u;
        public const uint ka_announcer_farm_win = 2105794459u;
        public const uint ka_announcer_farm_lose = 376532464u;
        public const uint ka_announcer_youwin = 3114425485u;

        // Effects
        public const uint ka_betplaced = 1873826554u;
        public const uint ka_betwin = 2565201853u;
        public const uint ka_duelwinfanfare = 2950847991u;
        public const uint ka_game_winner_sound = 814154940u;
    }
}
