using System;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dungeon.Game;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Игра как её запускает play/: сцены, набранные команды и то, что видно игроку
static class Game
{
    static Game()
    {
        Scenes.Register();
        Host.RegisterScene("Level2Override", () =>
        {
            Scenes.Dungeon("End");
            var loader = UnityEngine.Object.FindAnyObjectByType<LevelLoader>();
            typeof(LevelLoader).GetField("overrideLevel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loader, 2);
        });
    }

    // Загружает сцену (если задана), выполняет команды и возвращает напечатанное
    public static string Run(string scene, params string[] commands)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            if (scene != null) Host.Load(scene);
            foreach (var c in commands) Host.Command(c);
        }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    public static string Scene => SceneManager.GetActiveScene().name;
    public static string Text(string name) => Host.Find(name).GetComponent<TMP_Text>().text;
    public static bool Shown(string name) => Host.Find(name) != null;
    public static Enemy FirstEnemy => UnityEngine.Object.FindAnyObjectByType<Enemy>();

    // Следующий Random.Range(min, max) стенда даст value
    public static void Rig(int min, int max, int value)
    {
        int seed = 0;
        while (new System.Random(seed).Next(min, max) != value) seed++;
        UnityEngine.Random.InitState(seed);
    }

    // Новый забег мечником без баффов; игрок подходит к крысе, бой, ход игрока
    public static string Fight()
    {
        var output = Run("MainMenu", "click StartBtn", "tap 4 1", "wait 1.5");
        GameSession.Instance.ResetBuffs();
        return output + Run(null, "click MoveBtn", "tap 6 1", "wait 0.5", "click AttackBtn");
    }

    // Атака по крысе броском D20 со значением roll
    public static string Attack(int roll)
    {
        Rig(0, 20, roll - 1);
        return Run(null, "tap 7 1", "click Die_0", "wait 2.5");
    }
}
