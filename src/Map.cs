/*
 * Map runs the tile scene. Enter puts the player on a map's start tile and loops its music, and
 * KeyDown turns direction keys into steps and Space into the menu. Walk applies the tile stepped
 * on: walls block, exits swap maps, the inn refills HP, swamps cost 10 HP and field ground may
 * start a battle. Map.HP carries the player's HP between the map and battles, and Encount builds
 * the enemies and their bars and resets the battle state before switching scenes.
 */
using System;
using System.Drawing;

/// <summary>
/// The map scene: 50 px tiles from MapResource, the player's tile and the map menu.
/// </summary>
class Map {
    public static int MHP = Program.Player_MHP;
    public static int HP = MHP;
    public static int MapIdx = 0;
    public static int mX, mY;//プレイヤーのマス
    private static int mRepeat = 0;
    private static Random r = new Random();
    private static int[] mDX = { 0, 0, -1, 0, 1 };//mDownKeyの[1]↑, [2]←, [3]↓, [4]→
    private static int[] mDY = { 0, -1, 0, 1, 0 };

    /// <summary>
    /// Does not stop other music; both shown callers stop what was playing before calling.
    /// </summary>
    public static void Enter(int idx) {//マップに入る
        MapIdx = idx;
        mX = MapResource.mStartX[idx];
        mY = MapResource.mStartY[idx];
        Program.MapMP[idx].RoopPlayMP();
    }

    public static void KeyDown() {
        // Cleared on every call, so it stays true only on ticks where a held key is handled on the
        // map.
        Program.RepetitionMove = false;
        if (HP <= 0) {//倒れたら動けない
            return;
        }
        // A value of 1 marks a fresh press, so holding Space toggles the menu once.
        if (Program.mDownKey[5] == 1) {
            Program.MapMenuScene = !Program.MapMenuScene;
            (Program.MapMenuScene ? Program.WindowOpenMP : Program.WindowCloseMP).PlayMP();
        }
        if (Program.MapMenuScene) {
            return;
        }
        // The first held key in the order up, left, down, right wins.
        for (int i = 1; i <= 4; i++) {
            if (Program.mDownKey[i] > 0) {
                // 押した時に1歩、押しっぱなしなら4tickごとに1歩
                if (Program.mDownKey[i] == 1) {
                    mRepeat = 0;
                }
                // A fresh press (value 1) zeroes the count, so a step comes at once. While the
                // value stays above 1 the count runs on, and steps fall on the 5th, 9th and later
                // ticks.
                if (mRepeat++ % 4 == 0) {
                    Walk(i);
                }
                // False when the step just started a battle, since Encount clears MapScene.
                Program.RepetitionMove = Program.MapScene;
                return;
            }
        }
    }

    static void Walk(int key) {
        // The target tile is read before moving. Every layout is ringed by #, so the index stays
        // in range and the walls stop the player at the edge.
        char c = MapResource.mMap[MapIdx][mY + mDY[key]][mX + mDX[key]];
        if (c == '#') {//壁
            return;
        }
        mX += mDX[key];
        mY += mDY[key];
        Program.FootstepMP.PlayMP();
        if (c == 'E') {//出口
            Program.MapMP[MapIdx].StopMP();
            // 1 − MapIdx swaps 0 and 1, so exits only lead between the two maps.
            Enter(1 - MapIdx);
        }
        else if (c == 'I') {//宿屋
            HP = MHP;
            Program.HeelMP.PlayMP();
            StatusBar.Update(HP);
        }
        else if (c == 'P') {//毒の沼
            // HP is not clamped, e.g. 100 becomes 90; at 0 or below, KeyDown blocks further
            // movement.
            HP -= 10;
            Program.PoisonMP.PlayMP();
            StatusBar.Update(HP);
        }
        else if (MapIdx == 1 && r.Next(10) == 0) {//エンカウント
            Encount();
        }
    }

    static void Encount() {
        Program.MapMP[MapIdx].StopMP();
        Program.MeetEnemyMP.PlayMP();
        Program.BattleStartVoiceMP.PlayMP();
        Program.BattleMP.RoopPlayMP();
        Battle.mEnemy = new Character[] {
            new Character("ボム", 2, 1, 30, 0, 12, 560, 150, 100, 100, true),//突っ込んでくる
            new Character("スライム", 1, 1, 60, 0, 8, 720, 200, 110, 80, false)
        };
        Battle.mPlayer.mHP = HP;
        Battle.mHPBar = new HPBar[] { new HPBar(Battle.mPlayer), new HPBar(Battle.mEnemy[0]), new HPBar(Battle.mEnemy[1]) };
        // Enemies go in at index 2 and their bars right after, e.g. with two enemies they fill
        // indices 2–3 and the bars fill 4–6.
        Battle.mBattleDraw.InsertRange(2, Battle.mEnemy);
        Battle.mBattleDraw.InsertRange(2 + Battle.mEnemy.Length, Battle.mHPBar);
        // 前の戦闘の途中の状態を戻す
        Battle.PlayerTurn = true;
        Battle.PlayerAttack = false;
        BattleEvent.MarkAnime_Flashing = true;
        BattleEvent.EnemyAttack_MoveCount = 0;
        KeyAction.EnemyArrayNumber = 0;
        TimerProgram.Clear();
        MessageLog.mLog.Clear();
        MessageLog.mLog.Add("ボムとスライムがあらわれた！");
        Program.MapScene = false;
        Program.BattleScene = true;
    }

    public void Paint(Graphics g) {
        string[] map = MapResource.mMap[MapIdx];
        for (int y = 0; y < map.Length; y++) {
            for (int x = 0; x < map[y].Length; x++) {
                Brush b = map[y][x] == '#' ? Brushes.DimGray : map[y][x] == 'E' ? Brushes.SaddleBrown : map[y][x] == 'I' ? Brushes.Orange : map[y][x] == 'P' ? Brushes.Purple : MapIdx == 0 ? Brushes.Tan : Brushes.OliveDrab;
                g.FillRectangle(b, x * 50, y * 50, 50, 50);
                if (map[y][x] == 'I') {
                    g.DrawString("宿", Program.mFont, Brushes.Black, x * 50 + 12, y * 50 + 12);
                }
            }
        }
        g.FillEllipse(Brushes.Red, mX * 50 + 8, mY * 50 + 8, 34, 34);
        StatusBar.Draw(g);
        if (Program.MapMenuScene) {
            Character p = Battle.mPlayer;
            g.FillRectangle(Brushes.Navy, 560, 80, 300, 180);
            g.DrawRectangle(Pens.White, 560, 80, 300, 180);
            g.DrawString(p.mName + "\nLv " + p.mLevel + "\nHP " + HP + "/" + MHP + "\nMP " + p.mMP + "/" + p.mMMP + "\n攻撃力 " + p.mAtk, Program.mFont, Brushes.White, 590, 100);
        }
    }
}

/// <summary>
/// The two maps, 18x12 tiles: # wall, . ground, E exit to the other map, I inn, P poison swamp.
/// </summary>
class MapResource {
    public static string[][] mMap = {
        new string[] {//0: 町
            "##################",
            "#................#",
            "#..####....####..#",
            "#..#..#....#..#..#",
            "#..####....####..#",
            "#................#",
            "#................#",
            "#..####..........#",
            "#..#..#..........#",
            "#..####........I.#",
            "#...............E#",
            "##################"
        },
        new string[] {//1: フィールド
            "##################",
            "#E...............#",
            "#................#",
            "#PP.......##.....#",
            "#PP.......##.....#",
            "#.........##.....#",
            "#....PPP.........#",
            "#....PPP.........#",
            "#............PP..#",
            "#..##........PP..#",
            "#..##............#",
            "##################"
        }
    };
    /// <summary>
    /// Each start tile sits next to that map's exit, so stepping straight back onto the exit
    /// returns to the other map.
    /// </summary>
    public static int[] mStartX = { 16, 1 };//スタートのマス
    public static int[] mStartY = { 9, 2 };
}

/// <summary>
/// The HP shown at the top of the map.
/// </summary>
class StatusBar {
    public static string mText = "";

    public static void Update(int hp) {
        mText = "HP " + hp + "/" + Map.MHP;
    }

    public static void Draw(Graphics g) {
        g.FillRectangle(Brushes.Black, 10, 5, 200, 40);
        g.DrawString(mText, Program.mFont, Brushes.White, 20, 12);
    }
}
