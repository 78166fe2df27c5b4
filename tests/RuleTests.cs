/*
 * End-to-end rule checks that drive the game through the static Game helpers. Run loads a scene
 * when one is given, replays text commands such as click, tap, drag and wait, and returns an
 * output log. Rig is called before a die is clicked or a turn ends. Singletons such as
 * GameSession, Player and GridManager keep state between calls, so each test first starts a scene
 * and then reads or changes them.
 */
using UnityEngine;
using Dungeon.Game;
using Dungeon.Map;
using Xunit;
using static Game;

// Правила, на которых стоят работы
public class DiceRules
{
    [Theory]
    [InlineData(0, 5, 1, false)]    // естественная 1 — промах при любом бонусе
    [InlineData(30, 0, 20, true)]   // крит — попадание при любой сложности
    [InlineData(12, 2, 10, true)]   // бонус идёт в зачёт сложности
    public void RollHitsOrMisses(int difficulty, int bonus, int value, bool expected)
    {
        Run("MainMenu", "click StartBtn");
        bool? hit = null;
        // hit starts as null and only the callback sets it, so a roll that never resolves fails
        // the assert instead of passing as false.
        DiceRoller.Instance.Roll(difficulty, bonus, 20, (h, v) => hit = h);
        // Rig gets value - 1, so the die column is passed one lower: the crit row hands Rig 19.
        Rig(0, 20, value - 1);
        Run(null, "click Die_0", "wait 2.3");
        Assert.Equal(expected, hit);
    }
}

public class AttackRules
{
    [Fact]
    public void DifficultyIsClassWeaponPlusEnemyModifier()
    {
        Fight();
        Run(null, "tap 7 1");
        Assert.Equal("10", Text("DiffChooseText"));
        Rig(0, 20, 8);
        Run(null, "click Die_0", "wait 2.5");
        Assert.Equal(8, FirstEnemy.CurrentHp);
    }

    [Fact]
    public void MeleeItemReplacesClassWeapon()
    {
        Fight();
        Run(null, "drag Slot_2 MeleeSlot", "tap 7 1");
        // Putting the item from Slot_2 into MeleeSlot raises the shown difficulty from 10 to 11.
        // With a rigged 10, the enemy drops to 0 HP instead of the 8 left in the previous test.
        Assert.Equal("11", Text("DiffChooseText"));
        Rig(0, 20, 10);
        Run(null, "click Die_0", "wait 2.5");
        Assert.Equal(0, FirstEnemy.CurrentHp);
    }

    [Fact]
    public void CritDoublesDamage()
    {
        Fight();
        Attack(20);
        Assert.True(FirstEnemy.IsDead);
    }

    [Theory]
    [InlineData("bonus_roll", 8, 3, 19)]
    [InlineData("extended_crit", 18, 0, 19)]
    [InlineData("odd_restore", 9, 8, 20)]
    public void BuffsChangeRolls(string buff, int roll, int enemyHp, int playerHp)
    {
        Fight();
        // The player takes 3 damage before the buff so that a heal shows up: two rows expect 19
        // HP, while the odd_restore row expects 20.
        Player.Instance.TakeDamage(3);
        GameSession.Instance.AcquireBuff(buff);
        Attack(roll);
        Assert.Equal(enemyHp, FirstEnemy.CurrentHp);
        Assert.Equal(playerHp, Player.Instance.CurrentHp);
    }

    [Fact]
    public void CombatMoveIsCutToAP()
    {
        Fight();
        Run(null, "click MoveBtn", "tap 6 4", "wait 1");
        // The tap at (6,4) is two rows past where the move stops at (6,2), and the whole AP pool
        // goes on the shortened move.
        Assert.Equal(new Vector2Int(6, 2), Player.Instance.GridPosition);
        Assert.Equal(0, Player.Instance.CurrentAP);
    }

    [Fact]
    public void RingArmorTurnsEnemyHitIntoMiss()
    {
        Fight();
        Run(null, "drag Slot_4 Ring_0");
        Rig(1, 21, 10);
        Run(null, "click EndTurnBtn", "wait 1");
        // HP stays at 22 after the enemy turn, so the ring equipped from Slot_4 is what keeps the
        // rigged attack from landing.
        Assert.Equal(22, Player.Instance.CurrentHp);
    }

    [Fact]
    public void DefeatLeadsToEnd()
    {
        Fight();
        // The 21 damage is dealt up front so that the single rigged enemy attack in the next turn
        // is enough for defeat.
        Player.Instance.TakeDamage(21);
        Rig(1, 21, 15);
        Run(null, "click EndTurnBtn", "wait 1");
        Assert.Equal("End", Scene);
        Assert.Equal("Поражение...", Text("ResultText"));
    }
}

public class GridRules
{
    [Fact]
    public void PathGoesAroundWalls()
    {
        Run("MainMenu", "click StartBtn");
        var path = GridManager.Instance.FindPath(new Vector2Int(4, 2), new Vector2Int(6, 2));
        // A route of four cells with (5,2) left out shows the path bends around that cell.
        Assert.Equal(4, path.Count);
        Assert.DoesNotContain(new Vector2Int(5, 2), path);
    }

    [Fact]
    public void LivingEnemyBlocksPathDeadOneDoesNot()
    {
        Run("MainMenu", "click StartBtn");
        Assert.Equal(4, GridManager.Instance.FindPath(new Vector2Int(6, 3), new Vector2Int(8, 3)).Count);
        // While the enemy on (7,3) lives, the route to (8,3) has four cells and a path onto the
        // enemy holds one. After TakeDamage(8), the route of two cells opens.
        Assert.Single(GridManager.Instance.FindPath(new Vector2Int(6, 3), new Vector2Int(7, 3)));
        FirstEnemy.TakeDamage(8);
        Assert.Equal(2, GridManager.Instance.FindPath(new Vector2Int(6, 3), new Vector2Int(8, 3)).Count);
    }

    [Fact]
    public void TapOnWallOrEnemyIsRefused()
    {
        var output = Run("MainMenu", "click StartBtn", "tap 5 2", "tap 7 3", "wait 1");
        // Splitting on the sound marker gives one more part than there are matches, hence the - 1.
        // Each of the two refused taps adds one match.
        Assert.Equal(2, output.Split("♪ Sfx: voiceCantReach").Length - 1);
        Assert.Equal(new Vector2Int(1, 1), Player.Instance.GridPosition);
    }
}

public class SlotRules
{
    [Fact]
    public void WrongKindIsRefused()
    {
        Run("MainMenu", "click StartBtn", "drag Slot_0 Ring_0");
        Assert.Null(Player.Instance.RingSlots[0]);
        Assert.Equal("Кинжал", Player.Instance.BackpackGrid[0].Name);
    }

    [Fact]
    public void SwappedOutItemTheSourceCannotTakeGoesToBackpack()
    {
        // The item from Slot_3 goes back to Slot_1, the source of the swap, because the melee slot
        // can't take it.
        Run("MainMenu", "click StartBtn", "drag Slot_1 MeleeSlot", "drag MeleeSlot Slot_3");
        Assert.Null(Player.Instance.MeleeSlot);
        Assert.Equal("Меч", Player.Instance.BackpackGrid[3].Name);
        Assert.Equal("Лук", Player.Instance.BackpackGrid[1].Name);
    }

    [Fact]
    public void PotionHealIsCappedAtMaxHp()
    {
        Run("MainMenu", "click StartBtn", "click Potion_1");
        Assert.Equal(22, Player.Instance.CurrentHp);
        Assert.Null(Player.Instance.QuickPotions[1]);
    }
}

public class LevelRules
{
    [Fact]
    public void LevelComesFromOverrideElseSession()
    {
        Run("MainMenu", "click StartBtn");
        // The override scene and Dungeon1 with session level 2 must both yield the same first
        // enemy name.
        Run("Level2Override");
        Assert.Equal("goblin_6_4", FirstEnemy.name);
        GameSession.Instance.SetLevel(2);
        Run("Dungeon1");
        Assert.Equal("goblin_6_4", FirstEnemy.name);
    }

    [Fact]
    public void OwnedBuffIsNotSpawned()
    {
        Run("MainMenu", "click StartBtn");
        // The buff is owned before Dungeon1 loads, so its loot object must stay hidden.
        GameSession.Instance.AcquireBuff("bonus_roll");
        Run("Dungeon1");
        Assert.False(Shown("Loot_bonus_roll"));
    }
}
