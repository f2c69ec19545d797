/*
 * Plays the game through Program's private timer handler, found by reflection and called once per
 * tick, with key presses simulated by writing entries of Program.mDownKey. The constructor resets
 * some statics and Dispose ends an open battle. Parallel runs are off because all tests share one
 * static state. Fight walks the field until a random encounter, and the tests check scenes, tiles,
 * HP, MP and draw order against the map data and skill table.
 */
using System;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// ゲームはstaticばかりなので、テストごとに新しいProgramを作り、フォームのタイマーと同じ道で動かす
public class GameTests : IDisposable {
    /// <summary>
    /// Indices into Program.mDownKey as Title and Map read them: 0 is Enter, 1–4 are the directions
    /// and 5 is Space.
    /// </summary>
    const int ENTER = 0, UP = 1, LEFT = 2, DOWN = 3, RIGHT = 4, SPACE = 5;
    static MethodInfo mTimer = typeof(Program).GetMethod("timer", BindingFlags.NonPublic | BindingFlags.Instance);
    Program p;

    public GameTests() {
        Battle.mBattleDraw.Clear();
        // Hit never resets the skill cursor, so it is set back to the first skill here.
        Battle.mMessageLog.mSkillIdx = 0;
        Program.TitleScene = true;
        Program.MapScene = false;
        p = new Program();
    }

    public void Dispose() {//戦闘の途中なら終わらせる
        if (Program.BattleScene) {
            BattleEvent.BattleEND();
        }
    }

    void Tick(int n) {
        for (int i = 0; i < n; i++) {
            mTimer.Invoke(p, new object[] { null, EventArgs.Empty });
        }
    }

    /// <summary>
    /// The key holds value 1 for exactly one tick, so each call counts as a fresh press to the == 1
    /// checks.
    /// </summary>
    void Press(int key) {
        Program.mDownKey[key] = 1;
        Tick(1);
        Program.mDownKey[key] = 0;
    }

    /// <summary>
    /// Down from map 0's start (16,9) lands on the exit and then on the field's start (1,2). Right
    /// and Left then shuttle between the plain tiles (1,2) and (2,2), each step a one-in-ten
    /// chance, until a battle starts.
    /// </summary>
    void Fight() {//フィールドを戦闘になるまで歩く
        Press(ENTER);
        Press(DOWN);
        for (int i = 0; i < 500 && !Program.BattleScene; i++) {
            Press(i % 2 == 0 ? RIGHT : LEFT);
        }
        Assert.True(Program.BattleScene);
    }

    [Fact]
    public void TitleStartsTheMapOnMap0OnEnterOnly() {
        Assert.True(Program.TitleScene);
        Press(RIGHT);
        Assert.True(Program.TitleScene);
        Map.MapIdx = 1;
        Press(ENTER);
        Assert.False(Program.TitleScene);
        Assert.True(Program.MapScene);
        Assert.Equal(0, Map.MapIdx);
        Assert.Equal(16, Map.mX);
        Assert.Equal(9, Map.mY);
    }

    [Fact]
    public void WalkingMovesOneTileWallsBlockAndHeldKeysRepeat() {
        Press(ENTER);
        Press(UP);
        Assert.Equal(8, Map.mY);
        // Blocked by the wall at x 17, so mX stays 16.
        Press(RIGHT);
        Assert.Equal(16, Map.mX);
        Program.mDownKey[LEFT] = 1;
        Tick(9);
        Assert.True(Map.mX < 15);
        Assert.True(Program.RepetitionMove);
        Program.mDownKey[LEFT] = 0;
        Tick(1);
        Assert.False(Program.RepetitionMove);
    }

    [Fact]
    public void ExitSwitchesMaps() {
        Press(ENTER);
        Press(DOWN);
        Assert.Equal(1, Map.MapIdx);
        Assert.Equal(2, Map.mY);
        Press(UP);
        Assert.Equal(0, Map.MapIdx);
        Assert.Equal(9, Map.mY);
    }

    [Fact]
    public void SwampLowersHpToGameOverAndInnRefills() {
        Press(ENTER);
        Press(DOWN);
        // (1,3) is swamp, so this Down costs 10 HP. The loop then bounces between the swamp tiles
        // (1,3) and (1,4), which never start a battle, until HP hits 0.
        Press(DOWN);
        Assert.Equal(90, Map.HP);
        Assert.Equal("HP 90/100", StatusBar.mText);
        for (int i = 0; i < 20 && Map.HP > 0; i++) {
            Press(i % 2 == 0 ? DOWN : UP);
        }
        Assert.Equal(0, Map.HP);
        Tick(10);
        Assert.True(Program.TitleScene);
        Assert.False(Program.MapScene);
        Assert.Equal(100, Map.HP);
        Press(ENTER);
        Map.HP = 50;
        // (15,9) is the inn, which restores MHP.
        Press(LEFT);
        Assert.Equal(100, Map.HP);
    }

    [Fact]
    public void SpaceOpensAndClosesTheMenuAndNoStepWhileOpen() {
        Press(ENTER);
        Press(SPACE);
        Assert.True(Program.MapMenuScene);
        // No step, because KeyDown returns while the menu is open.
        Press(UP);
        Assert.Equal(9, Map.mY);
        Press(SPACE);
        Assert.False(Program.MapMenuScene);
        Press(UP);
        Assert.Equal(8, Map.mY);
    }

    [Fact]
    public void WalkingTheFieldStartsABattle() {
        Fight();
        Assert.False(Program.MapScene);
        Assert.False(Program.RepetitionMove);
        Assert.True(Battle.mEnemy[0].mExplosion);
        Assert.Equal(Map.HP, Battle.mPlayer.mHP);
        // Enemies sit at 2–3 and bars at 4–6, as Encount inserts them.
        Assert.Equal(new IDraw[] { Battle.mEnemy[0], Battle.mEnemy[1], Battle.mHPBar[0], Battle.mHPBar[1], Battle.mHPBar[2] }, Battle.mBattleDraw.GetRange(2, 5));
    }

    [Fact]
    public void AttackingOneEnemyPassesTheTurnAndABeatenEnemyVanishes() {
        Fight();
        // The first Enter opens the skill list, the second Enter on skill 0 opens the target list
        // at enemy 0, and Down then moves to enemy 1.
        Press(ENTER);
        Press(ENTER);
        Press(DOWN);
        Assert.Equal(1, KeyAction.EnemyArrayNumber);
        Press(ENTER);
        Assert.True(Battle.mEnemy[1].mHP < 60);
        Assert.False(Battle.PlayerTurn);
        Tick(60);
        Assert.True(Battle.PlayerTurn);
        Battle.mEnemy[1].mHP = 1;
        Press(ENTER);
        Press(ENTER);
        Press(DOWN);
        Press(ENTER);
        Tick(20);
        Assert.Equal(0, Battle.mEnemy[1].mHP);
        Assert.Equal(0, Battle.mEnemy[1].Image_S);
        // mHPBar[2] is enemy 1's bar.
        Assert.Equal(0, Battle.mHPBar[2].Image_S);
        Assert.Equal(1, Battle.mEnemy[0].Image_S);
    }

    [Fact]
    public void OugiIsRefusedWithoutMpElseCostsMpHitsAllAndHidesOnlyTheBeaten() {
        Fight();
        Battle.mPlayer.mMP = 10;
        Press(ENTER);
        Press(DOWN);
        // Down picked skill 1 at 30 MP; with 10 MP this Enter is refused, so the turn stays and
        // nothing changes.
        Press(ENTER);
        Assert.True(Battle.PlayerTurn);
        Assert.Equal(30, Battle.mEnemy[0].mHP);
        Assert.Equal(10, Battle.mPlayer.mMP);
        Battle.mPlayer.mMP = 100;
        // The skill list is still open, so this Enter uses skill 1 on both enemies: 100 − 30
        // leaves 70 MP.
        Press(ENTER);
        Assert.Equal(70, Battle.mPlayer.mMP);
        Assert.Equal(0, Battle.mEnemy[0].mHP);
        Assert.True(Battle.mEnemy[1].mHP < 60);
        Tick(20);
        Assert.Equal(0, Battle.mEnemy[0].Image_S);
        Assert.Equal(0, Battle.mHPBar[1].Image_S);
        Assert.Equal(1, Battle.mEnemy[1].Image_S);
        Assert.Equal(1, Battle.mHPBar[2].Image_S);
    }

    [Fact]
    public void GuardHalvesTheDamage() {
        Fight();
        Battle.mPlayer.mHP = 1000;
        // Down selects the guard row, whose flag Damage checks during the enemy turn.
        Press(DOWN);
        Press(ENTER);
        Assert.False(Battle.PlayerTurn);
        Tick(40);
        Assert.Equal(750, Battle.mPlayer.mHP);
        Assert.True(Battle.PlayerTurn);
    }

    [Fact]
    public void EscapeReturnsToTheMapWithTheHpKept() {
        Fight();
        Battle.mPlayer.mHP = 77;
        // Two Downs reach the escape row.
        Press(DOWN);
        Press(DOWN);
        Press(ENTER);
        Assert.True(Result.Escape);
        Tick(61);
        Assert.True(Program.MapScene);
        Assert.False(Program.BattleScene);
        Assert.Equal(77, Map.HP);
        Assert.Equal("HP 77/100", StatusBar.mText);
        Assert.Equal(4, Battle.mBattleDraw.Count);
    }

    [Fact]
    public void BeatingEveryEnemyWinsAndTheMapKeepsTheHp() {
        Fight();
        Battle.mEnemy[0].mHP = 1;
        Battle.mEnemy[1].mHP = 1;
        Battle.mPlayer.mHP = 64;
        // Three Enters hit enemy 0, where the target cursor opens; enemy 1 still lives, so there
        // is no win yet.
        Press(ENTER);
        Press(ENTER);
        Press(ENTER);
        Assert.Equal(0, Battle.mEnemy[0].mHP);
        Assert.False(Result.Win);
        Tick(40);
        Assert.True(Battle.PlayerTurn);
        Assert.Equal(64, Battle.mPlayer.mHP);
        Press(ENTER);
        // Enemy 0 is beaten, so the target cursor opens on enemy 1 without any Down.
        Press(ENTER);
        Assert.Equal(1, KeyAction.EnemyArrayNumber);
        Press(ENTER);
        Assert.True(Result.Win);
        Tick(61);
        Assert.True(Program.MapScene);
        Assert.Equal(64, Map.HP);
    }

    [Fact]
    public void TheBombsExplosionLeavesHp0AndLosesToTheTitle() {
        Fight();
        Press(ENTER);
        Press(ENTER);
        Press(ENTER);
        Assert.True(Battle.mEnemy[0].mHP > 0);
        Tick(40);
        Assert.Equal(0, Battle.mPlayer.mHP);
        Assert.True(Result.Lose);
        Assert.True(Battle.mEnemy[0].mExplosionImage);
        Tick(61);
        Assert.True(Program.TitleScene);
        Assert.False(Program.BattleScene);
    }
}
