/*
 * Character holds a fighter's stats and screen box. Its Damage method lowers HP, pushes the new
 * value to the matching HPBar, logs the hit, plays a sound, restarts a flash counter and, when the
 * player's HP reaches 0, flags the loss. HPBar draws only the values last passed to BarHPupdate.
 * Result draws the outcome banner and BackImage the sky and ground, all through the IDraw
 * contract.
 */
using System;
using System.Drawing;

interface IDraw {
    void draw(Graphics g);
}

/// <summary>
/// A fighter in the battle: the player or an enemy. Image_S 1 shows it, 0 hides it.
/// </summary>
class Character : IDraw {
    public string mName;
    public int mLevel, Image_S, mHP, mMHP, mMP, mMMP, mAtk, X, Y, mW, mH;
    public bool mExplosion;//次の攻撃が自爆
    public bool mExplosionImage;

    public Character(string name, int level, int image_s, int mhp, int mmp, int atk, int x, int y, int w, int h, bool explosion) {
        mName = name;
        mLevel = level;
        Image_S = image_s;
        mHP = mMHP = mhp;
        mMP = mMMP = mmp;
        mAtk = atk;
        X = x;
        Y = y;
        mW = w;
        mH = h;
        mExplosion = explosion;
    }

    public void Damage(int d) {
        bool player = this == Battle.mPlayer;
        // mDefense is the guard row's flag and stays set through the enemy turn after guarding.
        // Halving uses integer division, e.g. 25 becomes 12.
        if (player && MessageLog.mDefense) {//ぼうぎょ中は半分
            d /= 2;
        }
        // HP is clamped at 0, but the log shows the full d, e.g. 12 damage to 5 HP logs 12.
        mHP = Math.Max(mHP - d, 0);
        // Bar index is 0 for the player and i + 1 for enemy i, the layout Map.Encount builds.
        Battle.mHPBar[player ? 0 : Array.IndexOf(Battle.mEnemy, this) + 1].BarHPupdate(mHP, mMP);
        MessageLog.mLog.Add(mName + "に " + d + " のダメージ！");
        if (player) {
            Program.EnemyAttackMP.PlayMP();
            TimerProgram.mPlayerFlashNumber = 0;
            if (mHP == 0) {
                Result.Lose = true;
                TimerProgram.mReturnTitle = true;
            }
        }
        else {
            Program.EnemyDamageMP.PlayMP();
            TimerProgram.mEnemyFlashNumber = 0;
        }
    }

    public void draw(Graphics g) {
        if (Image_S == 1) {
            if (this == Battle.mPlayer) {
                g.FillRectangle(Brushes.RoyalBlue, X, Y, mW, mH);
            }
            else {
                g.FillEllipse(Brushes.DarkRed, X, Y, mW, mH);
            }
            g.DrawString(mName, Program.mFont, Brushes.White, X, Y - 80);
        }
        // Drawn whatever Image_S is, so the blast shows even when the body is hidden.
        if (mExplosionImage) {//爆発
            g.FillEllipse(Brushes.OrangeRed, X - 60, Y - 60, mW + 120, mH + 120);
            g.FillEllipse(Brushes.Yellow, X - 20, Y - 20, mW + 40, mH + 40);
        }
    }
}

/// <summary>
/// One character's HP (and MP, where it has any) as bars over it.
/// </summary>
class HPBar : IDraw {
    public int Image_S = 1;
    private Character mChara;
    private int mHP, mMP;

    public HPBar(Character c) {
        mChara = c;
        BarHPupdate(c.mHP, c.mMP);
    }

    public void BarHPupdate(int hp, int mp) {
        mHP = hp;
        mMP = mp;
    }

    public void draw(Graphics g) {
        if (Image_S != 1) {
            return;
        }
        Bar(g, "HP", mHP, mChara.mMHP, Brushes.LimeGreen, 50);
        if (mChara.mMMP > 0) {
            Bar(g, "MP", mMP, mChara.mMMP, Brushes.DeepSkyBlue, 25);
        }
    }

    void Bar(Graphics g, string name, int v, int max, Brush b, int up) {
        g.FillRectangle(Brushes.Gray, mChara.X, mChara.Y - up, 100, 10);
        // Multiplying before dividing keeps the integer width from truncating to 0, e.g. 45 of 60
        // HP gives 75 of 100 px.
        g.FillRectangle(b, mChara.X, mChara.Y - up, 100 * v / max, 10);
        g.DrawString(name + " " + v, Program.mFont, Brushes.White, mChara.X + 105, mChara.Y - up - 8);
    }
}

class Result : IDraw {
    public static bool Win = false;
    public static bool Lose = false;
    public static bool Escape = false;
    private Font mFont = new Font("MS Gothic", 36);

    public void draw(Graphics g) {
        // Win outranks Lose, which outranks Escape; with none set, nothing is drawn.
        string s = Win ? "勝利！" : Lose ? "力尽きた…" : Escape ? "逃げ出した！" : null;
        if (s != null) {
            g.DrawString(s, mFont, Brushes.Yellow, 340, 10);
        }
    }
}

class BackImage : IDraw {
    public void draw(Graphics g) {//空と地面
        g.FillRectangle(Brushes.SkyBlue, 0, 0, Program.WIDTH, 250);
        g.FillRectangle(Brushes.ForestGreen, 0, 250, Program.WIDTH, Program.HEIGHT - 250);
    }
}
