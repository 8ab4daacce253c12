/*
 * Loads the arena's Unity asset bundle and sound bank, then places each asset it needs into a
 * public static field that other code reads directly. PopulateAssets is the single entry point. It
 * loads the bundle into LocalAssetBundle, loads the sound bank, and then looks up every named
 * asset in that bundle and stores it in its field. Until PopulateAssets has run, every field here
 * is null, so any code that reads these fields has to run after it. Each asset is selected by a
 * string name, and here that string always matches the field name it fills.
 */
using NS_KingModUtilities;
using UnityEngine;

namespace NS_KingKombatArena
{
    public static class KingKombatArenaAssets
    {
        /// <summary>
        /// Bundle handle shared by every lookup in LoadAllAssetsFromAssetBundle, which passes it as
        /// the source of each LoadAsset call. PopulateAssets passes it by ref to LoadAssetBundle so
        /// that call can assign it, and that has to happen before any asset lookup runs.
        /// </summary>
        public static AssetBundle LocalAssetBundle;

        //Sprites
        public static Sprite Material1404;
        /// <summary>
        /// These fields are all declared as Sprite, whatever their names suggest. Each one is
        /// passed by ref to LoadAsset with that type, so changing a field's type here changes the
        /// type of the variable the loader receives.
        /// </summary>
        public static Sprite Material1405;
        public static Sprite Material1406;
        public static Sprite Material1407;
        public static Sprite Material1408;
        public static Sprite Jadow_Slot_Machine_Body_Texture;
        public static Sprite Jadow_Slot_Machine_Rose_Roll_Texture;
        public static Sprite CH_LN_SWD02_DIF_M3;
        public static Sprite CH_LN_SWD02_SPEC_M3;
        public static Sprite CH_LN_SWD03_DIF_M3;
        public static Sprite CH_LN_SWD03_SPEC_M3;
        public static Sprite CH_LN_SWD04_DIF_M3;
        public static Sprite CH_LN_SWD04_SPEC_M3;
        public static Sprite CH_LN_SWD05_DIF_M3;
        public static Sprite CH_LN_SWD05_SPEC_M3;
        public static Sprite CH_LN_SWD06_DIF_M3;
        public static Sprite CH_LN_SWD06_SPEC_M3;
        public static Sprite CH_CMN07_REF;
        public static Sprite CH_LN_SWD07_DIF_M3;
        public static Sprite CH_LN_SWD07_SPEC_M3;
        public static Sprite CH_LN_SWD08_ADD;
        public static Sprite CH_LN_SWD08_DIF_M3;
        public static Sprite CH_LN_SWD08_SPEC_M3;
        public static Sprite CH_LN_SWD09_ADD_;
        public static Sprite CH_LN_SWD09_DIF_M3;
        public static Sprite CH_LN_SWD09_SPEC_M3;
        public static Sprite CH_LN_SWD10_DIF_M3;
        public static Sprite CH_LN_SWD10_SPEC_M3;
        public static Sprite CH_LN_SWD11_DIF_M3;
        public static Sprite CH_LN_SWD11_SPEC_M3;
        public static Sprite CH_CMN05_REF;
        public static Sprite CH_CMN06_REF;
        public static Sprite CH_LN_SWD12_DIF_M3;
        public static Sprite CH_LN_SWD12_SPEC_M3;
        /// <summary>
        /// A field gets a value only if LoadAllAssetsFromAssetBundle has a LoadAsset call for it. A
        /// new field added here stays null until a call with its exact asset name is added there as
        /// well.
        /// </summary>
        public static Sprite Wrenlyprincecrown1Tex;
        public static Sprite barGradient;
        public static Sprite heart;
        public static Sprite texGlowSkullMask;
        public static Sprite texInventoryIconOutlined;
        /// <summary>
        /// The trait icons form one contiguous block. They are loaded in the same order as they are
        /// declared, with one LoadAsset call per icon, and each call uses the field's own name as
        /// its lookup string.
        /// </summary>
        public static Sprite CapitalistTraitIcon;
        public static Sprite CoupDeGraceTraitIcon;
        public static Sprite CutDownTraitIcon;
        public static Sprite DuelistTraitIcon;
        public static Sprite EquipmentFanaticTraitIcon;
        public static Sprite EvasiveTraitIcon;
        public static Sprite GamblerTraitIcon;
        public static Sprite HeartOfMidasTraitIcon;
        public static Sprite LastStandTraitIcon;
        public static Sprite LifestealerTraitIcon;
        public static Sprite MultiStrikeTraitIcon;
        public static Sprite ReactiveShellTraitIcon;
        public static Sprite RegenerativeTraitIcon;
        public static Sprite UnstableSkillsTraitIcon;
        public static Sprite WinStreakerTraitIcon;
        public static Sprite PvpStun;

        //TV Materials
        public static Material tvmat_0;
        /// <summary>
        /// These are Material-typed fields, filled by the same name-keyed lookup as the sprites.
        /// The four tvmat fields differ only in their numeric suffix, and that suffix is part of
        /// each lookup string.
        /// </summary>
        public static Material tvmat_1;
        public static Material tvmat_2;
        public static Material tvmat_3;
        public static Material CellGamesArenaMat;
        public static Material Grass_MAT;
        public static Material MAT_Arena;
        public static Material MAT_WaitingArea;
        public static Material Projection;
        public static Material VideoUIProjection;

        //Maps
        public static GameObject ArenaStage;
        /// <summary>
        /// The map and object GameObjects come from the same single bundle as the sprites and
        /// materials. Within this class they are assigned only through LoadAsset, so their values
        /// come from the bundle alone.
        /// </summary>
        public static GameObject FarmingArea;
        public static GameObject WaitingArea;

        //Objects
        public static GameObject BetWinningFXGO;
        public static GameObject ForcedCameraGO;
        public static GameObject NetworkedGameModeManagerGO;
        public static GameObject SpectatorCameraHolder;
        public static GameObject TV_Screen;
        public static GameObject WinnerCrownFXGO;
        public static GameObject WinnerDuelFXGO;
        public static GameObject LastStandEffectLoopGO;
        public static GameObject LastStandEffectStartGO;

        //UIs
        public static GameObject BanElementButtonUIGO;
        /// <summary>
        /// The UI GameObject fields follow the same rule as every group above. Each one needs a
        /// matching LoadAsset call, and its lookup string must spell the bundle's asset name
        /// exactly, underscores and suffixes included.
        /// </summary>
        public static GameObject BettingUIGO;
        public static GameObject BuyRandomItemButton_UIGO;
        public static GameObject CharacterDuelInfo_UIGO;
        public static GameObject CharacterListInfo_UIGO;
        public static GameObject CharacterPreDuelInfo_UIGO;
        public static GameObject CharacterPreDuelVSInfo_UIGO;
        public static GameObject ChooseItemElementUIGO;
        public static GameObject GameModeHUDUIGO;
        public static GameObject GameModeToggleButton_UIGO;
        public static GameObject LobbyShopUIGO;
        public static GameObject MonsterInfo_UIGO_0;
        public static GameObject OptionContainerButton_UIGO;
        public static GameObject OptionContainerPlusMinus_UIGO;
        public static GameObject PreFarmInfo_UIGO;
        public static GameObject RerollElementUIGO;
        public static GameObject ShopElementUIGO;
        public static GameObject TraitChoiceElementUIGO;
        public static GameObject TraitIconBG;
        public static GameObject TraitSelectionUIGO;
        public static GameObject VideoImageUIGO;

        /// <summary>
        /// Public entry point for the whole class. The order of the steps inside matters: the
        /// per-asset lookups all read LocalAssetBundle, so the bundle load has to come first.
        /// Calling this method again repeats every call below and reassigns every field.
        /// </summary>
        public static void PopulateAssets()
        {
            // The Started and Complete log lines bracket the whole load. If any call between them
            // throws, the Complete line is never written, which narrows down where the load
            // stopped.
            MainPlugin.DebugLog("KingKombatArenaAssets::PopulateAssets() Started!");

            // The bundle is named by a dotted resource-style path. LocalAssetBundle is passed by
            // ref so that this call can assign the field directly instead of returning a value.
            AssetLoader.LoadAssetBundle("KingKombatArena.kombatarena_assetbundle", ref LocalAssetBundle);
            // The sound bank is loaded separately from LocalAssetBundle, and none of the asset
            // lookups below refer to it.
            AssetLoader.LoadSoundBank("KingKombatArena.kombatarena_soundbank.bnk");

            // This runs only after LocalAssetBundle has been passed to LoadAssetBundle, so every
            // lookup inside it reads the bundle that was just loaded.
            LoadAllAssetsFromAssetBundle();

            MainPlugin.DebugLog("KingKombatArenaAssets::PopulateAssets() Complete!");
        }

        /// <summary>
        /// Private, so the only way in is through PopulateAssets. Each line passes one field by
        /// ref, that asset's name as a string, and the shared bundle, and it touches no field other
        /// than its own. The call order mirrors the order of the field declarations.
        /// </summary>
        private static void LoadAllAssetsFromAssetBundle()
        {
            // The string argument, not the field, is what selects the asset. The two match
            // throughout this method, so renaming either one means keeping the other in step.
            AssetLoader.LoadAsset(ref Material1404, "Material1404", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Material1405, "Material1405", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Material1406, "Material1406", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Material1407, "Material1407", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Material1408, "Material1408", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Jadow_Slot_Machine_Body_Texture, "Jadow_Slot_Machine_Body_Texture", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Jadow_Slot_Machine_Rose_Roll_Texture, "Jadow_Slot_Machine_Rose_Roll_Texture", LocalAssetBundle);
            // The SWD entries come in DIF and SPEC pairs for each number from 02 to 12. Each
            // member of a pair has its own field and its own lookup string.
            AssetLoader.LoadAsset(ref CH_LN_SWD02_DIF_M3, "CH_LN_SWD02_DIF_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD02_SPEC_M3, "CH_LN_SWD02_SPEC_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD03_DIF_M3, "CH_LN_SWD03_DIF_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD03_SPEC_M3, "CH_LN_SWD03_SPEC_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD04_DIF_M3, "CH_LN_SWD04_DIF_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD04_SPEC_M3, "CH_LN_SWD04_SPEC_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD05_DIF_M3, "CH_LN_SWD05_DIF_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD05_SPEC_M3, "CH_LN_SWD05_SPEC_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD06_DIF_M3, "CH_LN_SWD06_DIF_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD06_SPEC_M3, "CH_LN_SWD06_SPEC_M3", LocalAssetBundle);
            // CH_CMN07_REF is loaded between the SWD06 and SWD07 pairs, which follows where it is
            // declared. In the same way, CH_CMN05_REF and CH_CMN06_REF are loaded between the
            // SWD11 and SWD12 pairs.
            AssetLoader.LoadAsset(ref CH_CMN07_REF, "CH_CMN07_REF", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD07_DIF_M3, "CH_LN_SWD07_DIF_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD07_SPEC_M3, "CH_LN_SWD07_SPEC_M3", LocalAssetBundle);
            // The two ADD names are spelled differently. The SWD08 name has no trailing underscore
            // while the SWD09 name has one, and each string must match the bundle's asset name
            // exactly as written.
            AssetLoader.LoadAsset(ref CH_LN_SWD08_ADD, "CH_LN_SWD08_ADD", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD08_DIF_M3, "CH_LN_SWD08_DIF_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD08_SPEC_M3, "CH_LN_SWD08_SPEC_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD09_ADD_, "CH_LN_SWD09_ADD_", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD09_DIF_M3, "CH_LN_SWD09_DIF_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD09_SPEC_M3, "CH_LN_SWD09_SPEC_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD10_DIF_M3, "CH_LN_SWD10_DIF_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD10_SPEC_M3, "CH_LN_SWD10_SPEC_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD11_DIF_M3, "CH_LN_SWD11_DIF_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD11_SPEC_M3, "CH_LN_SWD11_SPEC_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_CMN05_REF, "CH_CMN05_REF", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_CMN06_REF, "CH_CMN06_REF", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD12_DIF_M3, "CH_LN_SWD12_DIF_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CH_LN_SWD12_SPEC_M3, "CH_LN_SWD12_SPEC_M3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Wrenlyprincecrown1Tex, "Wrenlyprincecrown1Tex", LocalAssetBundle);
            AssetLoader.LoadAsset(ref barGradient, "barGradient", LocalAssetBundle);
            AssetLoader.LoadAsset(ref heart, "heart", LocalAssetBundle);
            AssetLoader.LoadAsset(ref texGlowSkullMask, "texGlowSkullMask", LocalAssetBundle);
            AssetLoader.LoadAsset(ref texInventoryIconOutlined, "texInventoryIconOutlined", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CapitalistTraitIcon, "CapitalistTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CoupDeGraceTraitIcon, "CoupDeGraceTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CutDownTraitIcon, "CutDownTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref DuelistTraitIcon, "DuelistTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref EquipmentFanaticTraitIcon, "EquipmentFanaticTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref EvasiveTraitIcon, "EvasiveTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GamblerTraitIcon, "GamblerTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref HeartOfMidasTraitIcon, "HeartOfMidasTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref LastStandTraitIcon, "LastStandTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref LifestealerTraitIcon, "LifestealerTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref MultiStrikeTraitIcon, "MultiStrikeTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref ReactiveShellTraitIcon, "ReactiveShellTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref RegenerativeTraitIcon, "RegenerativeTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref UnstableSkillsTraitIcon, "UnstableSkillsTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref WinStreakerTraitIcon, "WinStreakerTraitIcon", LocalAssetBundle);
            AssetLoader.LoadAsset(ref PvpStun, "PvpStun", LocalAssetBundle);
            // From here on, the same call pattern fills Material fields. The only difference from
            // the sprite calls above is the declared type of the field passed by ref.
            AssetLoader.LoadAsset(ref tvmat_0, "tvmat_0", LocalAssetBundle);
            AssetLoader.LoadAsset(ref tvmat_1, "tvmat_1", LocalAssetBundle);
            AssetLoader.LoadAsset(ref tvmat_2, "tvmat_2", LocalAssetBundle);
            AssetLoader.LoadAsset(ref tvmat_3, "tvmat_3", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CellGamesArenaMat, "CellGamesArenaMat", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Grass_MAT, "Grass_MAT", LocalAssetBundle);
            AssetLoader.LoadAsset(ref MAT_Arena, "MAT_Arena", LocalAssetBundle);
            AssetLoader.LoadAsset(ref MAT_WaitingArea, "MAT_WaitingArea", LocalAssetBundle);
            AssetLoader.LoadAsset(ref Projection, "Projection", LocalAssetBundle);
            AssetLoader.LoadAsset(ref VideoUIProjection, "VideoUIProjection", LocalAssetBundle);
            // The GameObject lookups start here, first the three map objects, then the effect and
            // camera objects, then the UI objects. Each one uses the same bundle argument as every
            // call above.
            AssetLoader.LoadAsset(ref ArenaStage, "ArenaStage", LocalAssetBundle);
            AssetLoader.LoadAsset(ref FarmingArea, "FarmingArea", LocalAssetBundle);
            AssetLoader.LoadAsset(ref WaitingArea, "WaitingArea", LocalAssetBundle);
            AssetLoader.LoadAsset(ref BetWinningFXGO, "BetWinningFXGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref ForcedCameraGO, "ForcedCameraGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref NetworkedGameModeManagerGO, "NetworkedGameModeManagerGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref SpectatorCameraHolder, "SpectatorCameraHolder", LocalAssetBundle);
            AssetLoader.LoadAsset(ref TV_Screen, "TV_Screen", LocalAssetBundle);
            AssetLoader.LoadAsset(ref WinnerCrownFXGO, "WinnerCrownFXGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref WinnerDuelFXGO, "WinnerDuelFXGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref LastStandEffectLoopGO, "LastStandEffectLoopGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref LastStandEffectStartGO, "LastStandEffectStartGO", LocalAssetBundle);
            // The UI GameObject lookups run in the same order as their declarations.
            AssetLoader.LoadAsset(ref BanElementButtonUIGO, "BanElementButtonUIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref BettingUIGO, "BettingUIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref BuyRandomItemButton_UIGO, "BuyRandomItemButton_UIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CharacterDuelInfo_UIGO, "CharacterDuelInfo_UIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CharacterListInfo_UIGO, "CharacterListInfo_UIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CharacterPreDuelInfo_UIGO, "CharacterPreDuelInfo_UIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref CharacterPreDuelVSInfo_UIGO, "CharacterPreDuelVSInfo_UIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref ChooseItemElementUIGO, "ChooseItemElementUIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GameModeHUDUIGO, "GameModeHUDUIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref GameModeToggleButton_UIGO, "GameModeToggleButton_UIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref LobbyShopUIGO, "LobbyShopUIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref MonsterInfo_UIGO_0, "MonsterInfo_UIGO_0", LocalAssetBundle);
            AssetLoader.LoadAsset(ref OptionContainerButton_UIGO, "OptionContainerButton_UIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref OptionContainerPlusMinus_UIGO, "OptionContainerPlusMinus_UIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref PreFarmInfo_UIGO, "PreFarmInfo_UIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref RerollElementUIGO, "RerollElementUIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref ShopElementUIGO, "ShopElementUIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref TraitChoiceElementUIGO, "TraitChoiceElementUIGO", LocalAssetBundle);
            AssetLoader.LoadAsset(ref TraitIconBG, "TraitIconBG", LocalAssetBundle);
            AssetLoader.LoadAsset(ref TraitSelectionUIGO, "TraitSelectionUIGO", LocalAssetBundle);
            // This is the last lookup. Once it returns, control goes back to PopulateAssets, which
            // writes its completion log line.
            AssetLoader.LoadAsset(ref VideoImageUIGO, "VideoImageUIGO", LocalAssetBundle);
        }
    }
}
