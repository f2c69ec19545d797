/*
 * Turns the player's menu keys into battle actions across three levels: the main menu, the skill
 * list and the target enemy. Each level is tracked by static flags in MessageLog, which
 * MessageLog.draw reads to place its cursors. Up and Down move the innermost open cursor. Enter
 * either opens the next level or, through Hit, spends MP, damages the chosen enemies, closes both
 * lists and passes the turn, while win, escape and the return to the title are only flagged here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// The player's battle commands: Battle.KeyDown calls these on fresh Enter / Up / Down presses.
/// </summary>
class KeyAction {
    private Random r = new Random();
    public static int EnemyArrayNumber = 0;//選んだ敵(敵のターンに動く敵)
    /// <summary>
    /// Indices Hit damages: one for a single target, or every living enemy for an all-enemy skill.
    /// </summary>
    public static List<int> DamageEnemyArrayNumber = new List<int>();

    public void UpAct() {
        Move(-1);
    }

    public void DownAct() {
        Move(1);
    }

    /// <summary>
    /// Starting from the current cursor and walking in direction d, the first living enemy becomes
    /// the target. If none lies that way, the cursor stays, e.g. Down from enemy 1 of two does
    /// nothing.
    /// </summary>
    void Move(int d) {//一番上のメニューのカーソルを動かす
        if (MessageLog.mEnemyChoice) {
            for (int i = EnemyArrayNumber + d; i >= 0 && i < Battle.mEnemy.Length; i += d) {
                if (Battle.mEnemy[i].mHP > 0) {//倒した敵はとばす
                    EnemyArrayNumber = i;
                    return;
                }
            }
        }
        else if (MessageLog.mSkillChoice) {
            int idx = Battle.mMessageLog.mSkillIdx + d;
            if (idx >= 0 && idx < SkillList.SkillNumberList.Length) {
                Battle.mMessageLog.mSkillIdx = idx;
            }
        }
        else {
            // The row is recovered from the pixel Y: with mRow 40, Y 393 is row 0, 433 is row 1
            // and 473 is row 2. Rows outside 0–2 are ignored, so the cursor stops at the ends, and
            // exactly one of the three flags ends up true.
            int row = (MessageLog.mMark_Y - 393) / MessageLog.mRow + d;
            if (row >= 0 && row < 3) {
                MessageLog.mMark_Y = 393 + row * MessageLog.mRow;
                MessageLog.mAttack = row == 0;
                MessageLog.mDefense = row == 1;
                MessageLog.mEscape = row == 2;
            }
        }
    }

    public void EnterAct() {
        // Read first because the enemy-choice branch needs the skill picked a step earlier;
        // mSkillIdx does not change while a target is chosen.
        SkillList s = SkillList.SkillNumberList[Battle.mMessageLog.mSkillIdx];
        if (MessageLog.mEnemyChoice) {
            DamageEnemyArrayNumber = new List<int> { EnemyArrayNumber };
            Hit(s);
        }
        else if (MessageLog.mSkillChoice) {
            // A refused skill leaves the skill list open and the turn unpassed, e.g. 10 MP against
            // a cost of 30.
            if (Battle.mPlayer.mMP < s.mMP) {
                MessageLog.mLog.Add("MPが足りない！");
            }
            else if (s.All) {
                DamageEnemyArrayNumber = Living();
                Hit(s);
            }
            else {
                EnemyArrayNumber = Living()[0];
                MessageLog.mEnemyChoice = true;
            }
        }
        else if (MessageLog.mAttack) {
            MessageLog.mSkillChoice = true;
        }
        else if (MessageLog.mDefense) {
            MessageLog.mLog.Add(Battle.mPlayer.mName + "は身を守っている");
            PassTurn();
        }
        else {//にげる
            Result.Escape = true;
            Program.EscapeMP.PlayMP();
            TimerProgram.mReturnTitle = true;
        }
    }

    List<int> Living() {//生きている敵
        List<int> l = new List<int>();
        for (int i = 0; i < Battle.mEnemy.Length; i++) {
            if (Battle.mEnemy[i].mHP > 0) {
                l.Add(i);
            }
        }
        return l;
    }

    /// <summary>
    /// MP is paid and the player's bar refreshed before any damage. Each target takes mAtk × power
    /// plus −3 to 3 (the upper bound of Next is exclusive), e.g. mAtk 20 and power 2 give 37 to 43.
    /// The turn passes even after a win.
    /// </summary>
    void Hit(SkillList s) {
        Battle.mPlayer.mMP -= s.mMP;
        Battle.mHPBar[0].BarHPupdate(Battle.mPlayer.mHP, Battle.mPlayer.mMP);
        (s.All ? Program.BattleMysteryVoiceMP : Program.BattleAttackVoiceMP[r.Next(Program.BattleAttackVoiceMP.Length)]).PlayMP();
        MessageLog.mLog.Add(Battle.mPlayer.mName + "の" + s.mName + "！");
        Battle.PlayerAttack = true;
        foreach (int i in DamageEnemyArrayNumber) {
            Battle.mEnemy[i].Damage(Battle.mPlayer.mAtk * s.mPower + r.Next(-3, 4));//ダメージに幅を持たせる
        }
        MessageLog.mSkillChoice = false;
        MessageLog.mEnemyChoice = false;
        if (Living().Count == 0) {
            Result.Win = true;
            TimerProgram.mReturnTitle = true;
        }
        PassTurn();
    }

    /// <summary>
    /// Stops the flashing marker, hands the turn to the enemies and restarts tm_Check1 from 0.
    /// </summary>
    void PassTurn() {//敵のターンへ
        BattleEvent.MarkAnime_Flashing = false;
        Battle.PlayerTurn = false;
        TimerProgram.tm_Check1 = 0;
    }
}

/// <summary>
/// The battle's bottom window: the main menu, the skill and enemy choices and the latest messages.
/// </summary>
class MessageLog : IDraw {
    /// <summary>
    /// Both flags can be true at once, because choosing a target leaves the skill list open behind
    /// it. So draw shows both lists, and Move checks mEnemyChoice first.
    /// </summary>
    public static bool mSkillChoice = false;
    public static bool mEnemyChoice = false;
    public static bool mAttack = true;
    public static bool mDefense = false;
    public static bool mEscape = false;
    public static int mRow = 40;//行の高さ
    /// <summary>
    /// Pixel Y of the main cursor; Move also decodes the selected row from it.
    /// </summary>
    public static int mMark_Y = 393;
    public static string mMark = "▶";
    public static string mMark_SkillChoice = "▶";
    public static string mMark_EnemyChoice = "▶";
    public static List<string> mLog = new List<string>();
    public int mSkillIdx = 0;
    private static string[] mMenu = { "たたかう", "ぼうぎょ", "にげる" };

    public void draw(Graphics g) {
        g.FillRectangle(Brushes.Black, 10, 383, 880, 207);
        g.DrawRectangle(Pens.White, 10, 383, 880, 207);
        for (int i = 0; i < mMenu.Length; i++) {
            g.DrawString(mMenu[i], Program.mFont, Brushes.White, 50, 393 + i * mRow);
        }
        g.DrawString(mMark, Program.mFont, Brushes.White, 20, mMark_Y);
        if (mSkillChoice) {
            for (int i = 0; i < SkillList.SkillNumberList.Length; i++) {
                g.DrawString(SkillList.SkillNumberList[i].mName + " MP" + SkillList.SkillNumberList[i].mMP, Program.mFont, Brushes.White, 210, 393 + i * mRow);
            }
            g.DrawString(mMark_SkillChoice, Program.mFont, Brushes.White, 180, 393 + mSkillIdx * mRow);
        }
        if (mEnemyChoice) {
            for (int i = 0; i < Battle.mEnemy.Length; i++) {
                // Beaten enemies stay listed in gray so each row still matches its index in
                // Battle.mEnemy.
                g.DrawString(Battle.mEnemy[i].mName, Program.mFont, Battle.mEnemy[i].mHP > 0 ? Brushes.White : Brushes.Gray, 400, 393 + i * mRow);
            }
            g.DrawString(mMark_EnemyChoice, Program.mFont, Brushes.White, 370, 393 + KeyAction.EnemyArrayNumber * mRow);
        }
        // e.g. with 5 messages, top is 2 and rows 2–4 show; under 3 messages, top is 0.
        int top = Math.Max(0, mLog.Count - 3);//最新の3行
        for (int i = top; i < mLog.Count; i++) {
            g.DrawString(mLog[i], Program.mFont, Brushes.White, 560, 393 + (i - top) * mRow);
        }
    }
}

class SkillList {
    public string mName;
    public int mMP;//消費MP
    public int mPower;//攻撃力の何倍か
    public bool All;//敵全体
    /// <summary>
    /// Each index matches the skill cursor row: a free single-target hit, and a 30 MP hit on all
    /// enemies at double power.
    /// </summary>
    public static SkillList[] SkillNumberList = {
        new SkillList("こうげき", 0, 1, false),
        new SkillList("奥義", 30, 2, true)
    };

    public SkillList(string name, int mp, int power, bool all) {
        mName = name;
        mMP = mp;
        mPower = power;
        All = all;
    }
}

/// <summary>
/// The battle's tick counters and animation flags, read by Battle.KeyDown and BattleEvent.
/// </summary>
class TimerProgram {
    public static int tm_Check0, tm_Check1, tm_Check2, tm_Check4, tm_Check5, tm_Check6;
    public static bool mAttackAnimeEnemy, mAttackAnime, mEnemyFlashAnime, mPlayerFlashAnime, death, mReturnTitle;
    public static int mEnemyFlashNumber = 3;//3で点滅なし
    public static int mPlayerFlashNumber = 2;//2で点滅なし
    public static int MarkNumber = 0;

    public static void Clear() {//戦闘開始の状態へ
        tm_Check0 = tm_Check1 = tm_Check2 = tm_Check4 = tm_Check5 = tm_Check6 = 0;
        mAttackAnimeEnemy = mAttackAnime = mEnemyFlashAnime = mPlayerFlashAnime = death = mReturnTitle = false;
        mEnemyFlashNumber = 3;
        mPlayerFlashNumber = 2;
    }
}
