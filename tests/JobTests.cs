/*
 * Each test drives the game through Game.Run, which loads a scene when one is named and then feeds
 * typed commands: click a named object, tap a grid cell, wait a number of seconds, drag one object
 * onto another, or esc. It then checks the active scene, on-screen text, image colours and the
 * game's singletons. State lives on between calls, so Run(null, ...) continues in whatever scene
 * the previous call left, and GameSession changes made between Runs carry into the next commands.
 * Random outcomes are fixed with Rig, which seeds UnityEngine.Random so that the next Range call
 * gives a chosen value. Fight and Attack reuse one opening: a swordsman run that meets the rat,
 * then a rigged D20 attack.
 */
using UnityEngine;
using UnityEngine.UI;
using Dungeon.Game;
using Dungeon.Map;
using Xunit;
using static Game;

// Одна короткая проверка на каждую работу игры, через набранные команды
public class JobTests
{
    [Fact]
    public void IntroGoesToCreditsBySkipAndByVideoEnd()
    {
        Run("Intro", "click SkipBtn");
        Assert.Equal("Credits", Scene);
        Run("Intro", "wait 3.1");
        Assert.Equal("Credits", Scene);
    }

    [Fact]
    public void CreditsVideoEndGoesToMainMenu()
    {
        Run("Credits", "wait 3.1");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void MainMenuStartsNewRunWithPickedClass()
    {
        Run("MainMenu", "click MageBtn");
        Assert.Equal(new Color(0.7f, 0.55f, 0.1f), Host.Find("MageBtn").GetComponent<Image>().color);
        Assert.Equal(Color.white, Host.Find("SwordsmanBtn").GetComponent<Image>().color);
        // Level 2 and a buff are set before Start so that the checks below show a new run
        // resetting the level to 1 and clearing buffs.
        GameSession.Instance.SetLevel(2);
        GameSession.Instance.AcquireBuff("odd_restore");
        Run(null, "click StartBtn");
        Assert.Equal("Dungeon1", Scene);
        Assert.Equal(CharacterClass.Mage, GameSession.Instance.SelectedClass);
        Assert.Equal(1, GameSession.Instance.CurrentLevel);
        Assert.False(GameSession.Instance.BuffOddRestore);
    }

    [Fact]
    public void LevelLoadPlacesPlayerWithClassStatsEnemiesHatchAndLoot()
    {
        Run("MainMenu", "click MageBtn", "click StartBtn");
        // A mage starts at 16 of 16 HP, against the 22 the swordsman has in the later tests.
        Assert.Equal("HP 16/16", Text("HpText"));
        Assert.Equal(new Vector2Int(1, 1), Player.Instance.GridPosition);
        Assert.Equal(new Vector2Int(7, 3), FirstEnemy.GridPosition);
        Assert.False(GridManager.Instance.GetTile(5, 2).IsWalkable());
        Assert.True(Shown("Hatch(Clone)") && Shown("Loot_bonus_roll"));
        Assert.True(GridManager.IsBlockedByEntity(new Vector2Int(7, 3)));
    }

    [Fact]
    public void ExploreClickOnFloorWalksThere()
    {
        Run("MainMenu", "click StartBtn", "tap 2 3", "wait 1");
        Assert.Equal(new Vector2Int(2, 3), Player.Instance.GridPosition);
        Assert.Equal(new Vector3(2, 3, 0), Player.Instance.transform.position);
    }

    [Fact]
    public void EnterCombatNearEnemy()
    {
        var output = Run("MainMenu", "click StartBtn", "tap 4 1", "wait 1.4");
        Assert.Equal(GameState.Combat, GameManager.Instance.CurrentState);
        Assert.Contains("♪ Music: battleMusic", output);
        Assert.Equal("В БОЙ!", Text("Splash"));
        Assert.Equal("ВАШ ХОД", Text("TurnText"));
        Assert.Equal("AP 3/3", Text("ApText"));
    }

    [Fact]
    public void CombatTurnsAndVictory()
    {
        Fight();
        Assert.Equal("AP 1/3", Text("ApText"));
        // Attack(12) rigs the D20 to show 12, and the rat drops from 8 HP to 3, so its health bar
        // fill reads 3/8.
        Attack(12);
        Assert.Equal(3, FirstEnemy.CurrentHp);
        Assert.Equal(3f / 8f, Host.Find("Fill").GetComponent<Image>().fillAmount);
        // The enemy turn's next Range(1, 21) gives 15, and after that turn the swordsman is at 20
        // of 22 HP.
        Rig(1, 21, 15);
        Run(null, "click EndTurnBtn", "wait 0.1");
        Assert.Equal("ХОД ВРАГОВ", Text("TurnText"));
        Run(null, "wait 1");
        Assert.Equal("HP 20/22", Text("HpText"));
        Assert.Equal("ВАШ ХОД", Text("TurnText"));
        Assert.Equal("AP 3/3", Text("ApText"));
        Run(null, "click AttackBtn");
        Attack(12);
        Assert.True(FirstEnemy.IsDead);
        Assert.Equal(GameState.Exploration, GameManager.Instance.CurrentState);
    }

    [Fact]
    public void DiceCardRollsAndCallsBackAfterDelay()
    {
        Run("MainMenu", "click StartBtn");
        int called = 0;
        DiceRoller.Instance.Roll(9, (hit, value) => called = value);
        Assert.Equal("9", Text("DiffChooseText"));
        Assert.Equal("D20", Text("Die_0Text"));
        Assert.Equal("Надёжный", Text("Die_1Text"));
        // With Range(0, 10) rigged to 3, the second die rolls 9, which meets difficulty 9 and
        // counts as a hit.
        Rig(0, 10, 3);
        Run(null, "click Die_1");
        Assert.Equal("9", Text("RollNumberText"));
        Assert.Equal("ПОПАДАНИЕ!", Text("HitMissText"));
        // The result comes back only after a delay: nothing has arrived after 2 seconds, the value
        // 9 is there by 2.3 seconds, and the card panel has closed by then.
        Run(null, "wait 2");
        Assert.Equal(0, called);
        Run(null, "wait 0.3");
        Assert.Equal(9, called);
        Assert.False(Shown("CardPanel"));
    }

    [Fact]
    public void BuffPickupShowsPanelAndRowThatComesBackNextLevel()
    {
        Run("MainMenu", "click StartBtn", "tap 3 1", "wait 1");
        Assert.True(GameSession.Instance.BuffBonusRoll);
        Assert.Equal("Твёрдая рука", Text("PickupTitle"));
        Assert.True(Shown("bonus_roll"));
        Run(null, "click PickupCloseBtn");
        Assert.False(Shown("PickupPanel"));
        GameSession.Instance.SetLevel(2);
        Run("Dungeon2");
        Assert.True(Shown("bonus_roll"));
    }

    [Fact]
    public void InventoryDragEquipsAndPotionHeals()
    {
        Run("MainMenu", "click StartBtn", "drag Slot_1 MeleeSlot");
        Assert.Equal("Меч", Player.Instance.MeleeSlot.Name);
        Assert.Null(Player.Instance.BackpackGrid[1]);
        Assert.Equal(Color.white, Host.Find("MeleeSlot").GetComponent<Image>().color);
        // 22 HP minus 7 leaves 15, and the potion in quick slot 0 brings it to 20 and empties the
        // slot, which then shows a non-white colour.
        Player.Instance.TakeDamage(7);
        Run(null, "click Potion_0");
        Assert.Equal("HP 20/22", Text("HpText"));
        Assert.Null(Player.Instance.QuickPotions[0]);
        Assert.NotEqual(Color.white, Host.Find("Potion_0").GetComponent<Image>().color);
    }

    [Fact]
    public void HatchLeadsDownAndWinsAfterLastLevel()
    {
        Run("MainMenu", "click StartBtn");
        // Eight damage kills the level 1 rat, so the walk to the hatch at (8, 5) stays in
        // exploration.
        FirstEnemy.TakeDamage(8);
        Run(null, "tap 8 4", "wait 2", "tap 8 5");
        Assert.True(Shown("DescendPanel"));
        Run(null, "click NoBtn");
        Assert.False(Shown("DescendPanel"));
        Run(null, "tap 8 5", "click YesBtn");
        Assert.Equal("Dungeon2", Scene);
        Assert.Equal(2, GameSession.Instance.CurrentLevel);
        FirstEnemy.TakeDamage(12);
        // Descending from level 2 ends the run with a win, which makes level 2 the last level.
        Run(null, "tap 8 2", "wait 2", "tap 8 1", "click YesBtn");
        Assert.Equal("End", Scene);
        Assert.Equal("Победа!", Text("ResultText"));
    }

    [Fact]
    public void EscPausesAndMenuButtonLeavesWithTimeRunning()
    {
        // With time paused by esc, the tap and the wait leave the player on the start cell (1, 1).
        Run("MainMenu", "click StartBtn", "esc", "tap 3 1", "wait 1");
        Assert.True(Shown("PausePanel"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(new Vector2Int(1, 1), Player.Instance.GridPosition);
        Run(null, "click MenuBtn");
        Assert.Equal("MainMenu", Scene);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void EndShowsOutcomeAndReturnsToMenu()
    {
        // The null-conditional call does nothing while no GameSession exists yet, and in either
        // case End shows defeat.
        GameSession.Instance?.SetOutcome(false);
        Run("End");
        Assert.Equal("Поражение...", Text("ResultText"));
        Run(null, "click ReturnBtn");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void SoundsPlayThroughAudioManager()
    {
        // Tapping the unwalkable tile (5, 2) plays the can't-reach voice, and picking up the loot
        // at (3, 1) plays the inventory sound.
        var output = Run("MainMenu", "click StartBtn", "tap 5 2", "tap 3 1", "wait 1");
        Assert.Contains("♪ Music: backgroundMusic (loop)", output);
        Assert.Contains("♪ Sfx: voiceCantReach", output);
        Assert.Contains("♪ Sfx: inventoryClip", output);
        output = Fight() + Attack(12);
        Assert.Contains("♪ Sfx: voiceCombatStart", output);
        Assert.Contains("♪ Sfx: diceClip", output);
    }
}
