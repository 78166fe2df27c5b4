/*
 * Builds every scene in code by creating GameObjects, adding components and writing their private
 * serialized fields by reflection. Register maps each scene name to a builder that Host runs when
 * that scene loads. Host's load wakes the objects only after the builder returns, so all wiring is
 * in place before any Awake. The dungeon builder also assembles prefabs, marks them with
 * Host.Prefab so they stay out of the live scene, and hands them to LevelLoader together with the
 * name of the scene that follows.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;
using Dungeon.Core;
using Dungeon.Game;
using Dungeon.Map;

/// <summary>
/// Сцены игры: объекты, их компоненты и сериализованные поля, как их загрузил бы Unity из файла сцены.
/// Арт, видео и звук — пустые заглушки.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Both cutscenes share one builder; only the component type and the clip name differ, and
        // the type's name becomes the root object's name, e.g. "IntroScene".
        Host.RegisterScene("Intro", () => Cutscene<IntroScene>("intro"));
        Host.RegisterScene("Credits", () => Cutscene<CreditsScene>("credits"));
        Host.RegisterScene("MainMenu", MainMenu);
        // Each dungeon receives the name of the scene to load after it, so the chain runs
        // Dungeon1, then Dungeon2, then End.
        Host.RegisterScene("Dungeon1", () => Dungeon("Dungeon2"));
        Host.RegisterScene("Dungeon2", () => Dungeon("End"));
        Host.RegisterScene("End", End);
    }

    static void Cutscene<T>(string clip) where T : MonoBehaviour
    {
        var scene = Make(typeof(T).Name).AddComponent<T>();
        var video = Make("Video").AddComponent<VideoPlayer>();
        video.clip = new VideoClip(clip, 3);
        // Set looks fields up by exact name; a misspelt name makes GetField return null, and the
        // SetValue call on that null then throws NullReferenceException.
        Set(scene, "videoPlayer", video);
        Set(scene, "skipButton", Btn("SkipBtn", Canvas(), "Пропустить"));
    }

    static void MainMenu()
    {
        var canvas = Canvas();
        var menu = Make("MainMenu").AddComponent<MainMenuScene>();
        Set(menu, "swordsmanBtn", Btn("SwordsmanBtn", canvas, "Мечник"));
        Set(menu, "mageBtn", Btn("MageBtn", canvas, "Маг"));
        Set(menu, "startBtn", Btn("StartBtn", canvas, "Начать игру"));
    }

    static void End()
    {
        var canvas = Canvas();
        Make("EndScene").AddComponent<EndScene>();
        Text("ResultText", canvas, "");
        Btn("ReturnBtn", canvas, "Вернуться в меню");
    }

    public static void Dungeon(string next)
    {
        Make("Main Camera").AddComponent<Camera>();
        Make("EventSystem").AddComponent<EventSystem>();
        Make("GridManager").AddComponent<GridManager>();
        Make("GameManager").AddComponent<GameManager>();
        Make("CombatManager").AddComponent<CombatManager>();

        var audio = Make("AudioManager").AddComponent<AudioManager>();
        Set(audio, "musicSource", Make("Music", audio.transform).AddComponent<AudioSource>());
        Set(audio, "sfxSource", Make("Sfx", audio.transform).AddComponent<AudioSource>());
        // Each name is both the clip's name and the AudioManager field it fills; every clip is
        // 44100 samples of one channel at 44100 Hz, i.e. one second long.
        foreach (var clip in new[] { "backgroundMusic", "battleMusic", "diceClip", "inventoryClip", "voiceCantReach", "voiceCombatStart" })
            Set(audio, clip, AudioClip.Create(clip, 44100, 1, 44100, false));

        // Префабы
        var bar = Make("HPBar", null, typeof(RectTransform)).AddComponent<EnemyHPBar>();
        Set(bar, "fill", Make("Fill", bar.transform).AddComponent<Image>());
        // Marking the bar as a prefab keeps it out of the live scene; Enemy.Initialize
        // instantiates a copy of it for each enemy.
        Host.Prefab(bar.gameObject);

        var hatch = Make("Hatch", null, typeof(SpriteRenderer), typeof(BoxCollider2D)).AddComponent<HatchTransition>();
        var panel = Make("DescendPanel", hatch.transform);
        Text("DescendText", panel.transform, "Спуститься ниже?");
        Set(hatch, "descendPanel", panel);
        Set(hatch, "yesBtn", Btn("YesBtn", panel.transform, "Да"));
        Set(hatch, "noBtn", Btn("NoBtn", panel.transform, "Нет"));
        // The hatch is wired before it is marked, so each clone's descendPanel, yesBtn and noBtn
        // point at that clone's own children, because Clone remaps references that lie inside the
        // copied tree.
        Host.Prefab(hatch.gameObject);

        var loader = Make("LevelLoader").AddComponent<LevelLoader>();
        Set(loader, "ratPrefab", EnemyPrefab("Rat", bar));
        Set(loader, "goblinPrefab", EnemyPrefab("Goblin", bar));
        Set(loader, "swordsmanPrefab", Host.Prefab(Make("Swordsman", null, typeof(SpriteRenderer))));
        Set(loader, "magePrefab", Host.Prefab(Make("Mage", null, typeof(SpriteRenderer))));
        Set(loader, "hatchPrefab", hatch.gameObject);
        Set(loader, "nextDungeonScene", next);

        // HUD
        var canvas = Canvas();
        var hud = Make("CombatUI", canvas).AddComponent<CombatUI>();
        Set(hud, "hpText", Text("HpText", canvas, ""));
        Set(hud, "apText", Text("ApText", canvas, ""));
        Set(hud, "turnText", Text("TurnText", canvas, ""));
        Set(hud, "slot", Slot("MeleeSlot", canvas, SlotKind.Melee, 0));
        Slot("RangedSlot", canvas, SlotKind.Ranged, 0);
        var rings = new GameObject[10];
        // Ten ring slots with indices 0 to 9, matching the ten entries of Player.RingSlots.
        for (int i = 0; i < rings.Length; i++) rings[i] = Slot("Ring_" + i, canvas, SlotKind.Ring, i);
        Set(hud, "ringSlots", rings);
        // Three quick-potion slots, indices 0 to 2 as in Player.QuickPotions, go into the fields
        // named poisonSlot0 to poisonSlot2.
        for (int i = 0; i < 3; i++) Set(hud, "poisonSlot" + i, Slot("Potion_" + i, canvas, SlotKind.QuickPotion, i));
        var block = Make("CombatBlock", canvas);
        Set(hud, "combatBlock", block);
        Set(hud, "attackBtn", Btn("AttackBtn", block.transform, "Атака"));
        Set(hud, "moveBtn", Btn("MoveBtn", block.transform, "Ход"));
        Set(hud, "endTurnBtn", Btn("EndTurnBtn", block.transform, "Конец хода"));
        var splash = Text("Splash", canvas, "В БОЙ!").gameObject;
        // The splash starts inactive, so Live() and the show command skip it until something
        // activates it.
        splash.SetActive(false);
        Set(hud, "splashObj", splash);

        var backpack = Make("Backpack", canvas).AddComponent<SlotSpawner>();
        Set(backpack, "kind", SlotKind.Backpack);
        // The template slot has no parent and is marked a prefab, so it never appears in the scene
        // itself; its kind is Backpack and its index is 0.
        Set(backpack, "slotPrefab", Host.Prefab(Slot("Slot", null, SlotKind.Backpack, 0)));

        var buffs = Make("BuffHUD", canvas).AddComponent<BuffHUD>();
        var pickup = Make("PickupPanel", buffs.transform);
        Set(buffs, "pickupPanel", pickup);
        Set(buffs, "pickupTitle", Text("PickupTitle", pickup.transform, ""));
        Set(buffs, "pickupDesc", Text("PickupDesc", pickup.transform, ""));
        Set(buffs, "pickupCloseBtn", Btn("PickupCloseBtn", pickup.transform, "OK"));
        Make("BuffColumn", buffs.transform, typeof(RectTransform));

        var dice = Make("DiceRoller", canvas).AddComponent<DiceRoller>();
        var card = Make("CardPanel", dice.transform);
        var choose = Make("ChoosePanel", card.transform);
        var result = Make("ResultPanel", card.transform);
        Set(dice, "diffChooseText", Text("DiffChooseText", choose.transform, ""));
        Set(dice, "diceButtons", new[] { Btn("Die_0", choose.transform, ""), Btn("Die_1", choose.transform, "") });
        Set(dice, "rollNumberText", Text("RollNumberText", result.transform, ""));
        Set(dice, "hitMissText", Text("HitMissText", result.transform, ""));
        Set(dice, "diffResultText", Text("DiffResultText", result.transform, ""));

        var pause = Make("PauseMenu", canvas).AddComponent<PauseMenu>();
        var pausePanel = Make("PausePanel", pause.transform);
        Text("PauseText", pausePanel.transform, "Пауза");
        Set(pause, "pausePanel", pausePanel);
        Set(pause, "menuBtn", Btn("MenuBtn", pausePanel.transform, "В меню"));
    }

    static GameObject EnemyPrefab(string name, EnemyHPBar bar)
    {
        var enemy = Make(name, null, typeof(SpriteRenderer), typeof(BoxCollider2D)).AddComponent<Enemy>();
        Set(enemy, "hpBarPrefab", bar);
        // All enemy prefabs share one HP-bar prefab: the bar lies outside the enemy's tree, so
        // Clone leaves hpBarPrefab pointing at that same prefab.
        return Host.Prefab(enemy.gameObject);
    }

    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        // worldPositionStays is false, so the object keeps its local zero pose under the parent; a
        // null parent leaves it at the root.
        go.transform.SetParent(parent, false);
        return go;
    }

    static Transform Canvas() => Make("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform;

    static TextMeshProUGUI Text(string name, Transform parent, string text)
    {
        var t = Make(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, string label)
    {
        var button = Make(name, parent, typeof(Image)).AddComponent<Button>();
        // The label is a child named after the button plus "Text", e.g. SkipBtn gets SkipBtnText.
        Text(name + "Text", button.transform, label);
        return button;
    }

    static GameObject Slot(string name, Transform parent, SlotKind kind, int index)
    {
        var slot = Make(name, parent, typeof(Image)).AddComponent<UISlot>();
        // Init sets kind and index while the scene is still being built, before any Awake runs.
        slot.Init(kind, index);
        return slot.gameObject;
    }

    // Часть сериализатора: закрытые [SerializeField] поля по имени
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
