/*
 * Runs the turn-based battle scene one timer tick at a time. Battle.KeyDown advances tick counters
 * kept in TimerProgram, and each counter paces one BattleEvent animation: cursor blink, enemy
 * strike, player lunge, damage flashes, and the countdown out of battle. BattleEvent flips the
 * shared static flags PlayerTurn, EndTurn and PlayerAttack as those animations finish, so menu
 * input is read only on the player's turn. BattleEND restores HP, MP and the draw list for the
 * next battle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

class Battle {
    private Random r = new Random();
    /// <summary>
    /// Static state that BattleEvent reads and writes directly; mHPBar[0] is the player's bar and
    /// mHPBar[i + 1] belongs to mEnemy[i].
    /// </summary>
    public static Character mPlayer;
    public static Character[] mEnemy;
    public static HPBar[] mHPBar;
    public static MessageLog mMessageLog = new MessageLog();
    /// <summary>
    /// Paint draws these in list order, so earlier entries end up beneath later ones.
    /// </summary>
    public static List<IDraw> mBattleDraw = new List<IDraw>();
    /// <summary>
    /// While PlayerTurn is false the enemy's attack timer runs; EndTurn freezes every animation
    /// counter once the player's HP reaches 0; PlayerAttack stays true while the player's lunge
    /// animates.
    /// </summary>
    public static bool PlayerTurn = true;
    public static bool EndTurn = false;
    public static bool PlayerAttack = false;
    private Action mAct_Enter;
    private Action mAct_Up;
    private Action mAct_Down;
    private Title mTitle = new Title();
    private Result mResult = new Result();
    private BackImage mBackImage = new BackImage();
    private KeyAction mKeyAction = new KeyAction();

    public Battle() {
        mPlayer = new Character("プレイヤー", 3, 1, Program.Player_MHP, 100, 20, 180, 170, 128, 192, false);
        mAct_Enter = mKeyAction.EnterAct;
        mAct_Up = mKeyAction.UpAct;
        mAct_Down = mKeyAction.DownAct;
        mBattleDraw.Add(mBackImage);
        mBattleDraw.Add(mPlayer);
        mBattleDraw.Add(mResult);
        mBattleDraw.Add(mMessageLog);
    }

    /// <summary>
    /// Program.onTimer calls this once per 50 ms tick while the battle scene is active, so every
    /// delay here is a count of ticks.
    /// </summary>
    public void KeyDown() {
        if (BattleEvent.MarkAnime_Flashing && !EndTurn) {
            // After the reset to 0, the increment below makes the count 1, and it climbs back to 7
            // seven ticks later, so the mark toggles about every 0.35 s.
            if (BattleEvent.MarkAnime_Count == 7) {
                BattleEvent.MarkFlash();
                BattleEvent.MarkAnime_Count = 0;
            }
            BattleEvent.MarkAnime_Count++;
        }

        if (!PlayerTurn && !EndTurn) {
            // The enemy strikes when this reads 28, about 1.4 s into its turn. EnemyAttack_Attack
            // resets the counter to 0.
            if (TimerProgram.tm_Check1 == 28) {
                BattleEvent.EnemyAttack_Attack();
            }
            // EnemyAttack_Move sets this flag when the enemy steps forward. The count is raised
            // before the call, so the move sees 1 and then 2, and at 2 the enemy steps back on the
            // next tick.
            if (TimerProgram.mAttackAnimeEnemy) {
                BattleEvent.EnemyAttack_MoveCount++;
                BattleEvent.EnemyAttack_Move();
            }
            TimerProgram.tm_Check1++;
        }
        if (PlayerAttack && !EndTurn) {
            // At 2 the counter resets to 0 and the increment makes it 1, so the player moves every
            // second tick. The second move steps back and clears PlayerAttack, which ends this
            // block.
            if (TimerProgram.tm_Check2 == 2) {
                BattleEvent.PlayerAttack_Move();
                TimerProgram.tm_Check2 = 0;
            }
            TimerProgram.tm_Check2++;
        }

        // EnemyFlash_Flash raises the count to 3 only after a target dies, which stops these
        // calls. Otherwise they go on at a count of 2 and do nothing.
        if (TimerProgram.mEnemyFlashNumber <= 2 && !EndTurn) {
            if (TimerProgram.tm_Check4 == 2) {
                BattleEvent.EnemyFlash_Flash();
                TimerProgram.tm_Check4 = 0;
            }
            TimerProgram.tm_Check4++;
        }

        // When PlayerFlash_Flash finishes the player's second blink, the turn goes back to the
        // player.
        if (TimerProgram.mPlayerFlashNumber < 2 && !EndTurn) {
            if (TimerProgram.tm_Check5 == 2) {
                BattleEvent.PlayerFlash_Flash();
                TimerProgram.tm_Check5 = 0;
            }
            TimerProgram.tm_Check5++;
        }

        if (TimerProgram.mReturnTitle) {
            // Once mReturnTitle is set, a voice picked by Win or Lose plays at tick 20 and
            // BattleEND runs at tick 60 (about 3 s). The return skips input on that tick.
            if (TimerProgram.tm_Check6 == 60) {
                BattleEvent.BattleEND();
                TimerProgram.tm_Check6 = 0;
                return;
            }
            else {
                TimerProgram.tm_Check6++;
                if (TimerProgram.tm_Check6 == 20 && Result.Win) {
                    Program.BattleWinVoiceMP.PlayMP();
                }
                else if (TimerProgram.tm_Check6 == 20 && Result.Lose) {
                    Program.BattleEscapeVoiceMP.PlayMP();
                }
            }
        }
        

        //Input(入力)
        if (Program.BattleScene) {
            if (Result.Escape || Result.Win || Result.Lose || !PlayerTurn) {
                return;
            }
            // A value of exactly 1 means the key went down since the last tick: OnKeyDown raises
            // it from 0 to 1, and onTimer increments it after this method runs, so a held key acts
            // only once.
            if ( Program.mDownKey[0] == 1) {
                Program.WindowOpenMP.PlayMP();
                mAct_Enter();
            }
            if ( Program.mDownKey[1] == 1) {
                Program.WindowMoveMP.PlayMP();
                mAct_Up();
                // Restarts the blink interval after a cursor move.
                BattleEvent.MarkAnime_Count = 0;
            }
            if ( Program.mDownKey[3] == 1) {
                Program.WindowMoveMP.PlayMP();
                mAct_Down();
                BattleEvent.MarkAnime_Count = 0;
            }
            TimerProgram.tm_Check0 = 0;
        }
    }

    public void Paint(Graphics g) {
        if (Program.BattleScene) {
            foreach (IDraw d in mBattleDraw) {
                d.draw(g);
            }
        }
    }
}

class BattleEvent {
    public static Random r = new Random();
    public static bool MarkAnime_Flashing = true;
    public static int MarkAnime_Count = 0;
    public static int EnemyAttack_MoveCount = 0;
    public static string MarkAnime_Mark = "▶";
    public static void MarkFlash() {
        // The mark toggles between "▶" and an empty string; MarkNumber tracks the same state as 0
        // and 1.
        if (MarkAnime_Mark == "▶") {
            MarkAnime_Mark = "";
            TimerProgram.MarkNumber = 1;
        }
        else {
            MarkAnime_Mark = "▶";
            TimerProgram.MarkNumber = 0;
        }

        // The mark is copied to the menu that is open. The enemy-choice mark wins whenever
        // mEnemyChoice is set, then the skill-choice mark, then the main menu mark.
        if (!MessageLog.mSkillChoice && !MessageLog.mEnemyChoice) {
            MessageLog.mMark = MarkAnime_Mark;
        }
        else if (MessageLog.mSkillChoice && !MessageLog.mEnemyChoice) {
            MessageLog.mMark_SkillChoice = MarkAnime_Mark;
        }
        else if (MessageLog.mEnemyChoice) {
            MessageLog.mMark_EnemyChoice = MarkAnime_Mark;
        }
    }

    /// <summary>
    /// An acting enemy with no HP left does not attack, and the turn goes straight back to the
    /// player. EndTurn is set only when the player's HP is exactly 0 after the hit.
    /// </summary>
    public static void EnemyAttack_Attack() {
        if (Battle.mEnemy[KeyAction.EnemyArrayNumber].mHP > 0) {
            EnemyAttack_AttackProgram();
        }
        else {
            Battle.PlayerTurn = true;
            MarkAnime_Flashing = true;
        }

        if (Battle.mPlayer.mHP == 0) {
            Battle.EndTurn = true;
        }
        TimerProgram.tm_Check1 = 0;
    }

    public static void EnemyAttack_AttackProgram() {
        int Damage;
        if (!Battle.mEnemy[KeyAction.EnemyArrayNumber].mExplosion) {
            //Enemy Move Method
            EnemyAttack_Move();

            // r.Next(-3, 5) returns -3 through 4. A -3 (one chance in eight) becomes a 0-damage
            // miss; any other value is added to mAtk, so mAtk 10 deals 8 to 14.
            Damage = r.Next(-3, 5);//ダメージに幅を持たせる
            if (Damage == -3) {
                Damage = 0;
            }
            else {
                Damage += Battle.mEnemy[KeyAction.EnemyArrayNumber].mAtk;
            }
        }
        else {
            Program.ExplosionMP.PlayMP();

            //Enemy Move Method2
            Damage = 500;
            // Clearing mExplosion makes the 500-damage explosion a one-time hit. mExplosionImage
            // stays set until PlayerFlash_Flash hands the turn back.
            Battle.mEnemy[KeyAction.EnemyArrayNumber].mExplosion = false;
            Battle.mEnemy[KeyAction.EnemyArrayNumber].mExplosionImage = true;
        }
        Battle.mPlayer.Damage(Damage);
    }

    public static void EnemyAttack_Move() {
        // Step 0 shifts the enemy 80 px left and 30 px down, and step 2 reverses the same offsets,
        // so the enemy ends where it began.
        if (EnemyAttack_MoveCount == 0 && !Battle.mEnemy[KeyAction.EnemyArrayNumber].mExplosion) {//チカラを溜める(ワザのキャンセル)
            Battle.mEnemy[KeyAction.EnemyArrayNumber].X -= 80;
            Battle.mEnemy[KeyAction.EnemyArrayNumber].Y += 30;
            TimerProgram.mAttackAnimeEnemy = true;
        }
        if (EnemyAttack_MoveCount == 2) {//ダメージを受ける
            Battle.mEnemy[KeyAction.EnemyArrayNumber].X += 80;
            Battle.mEnemy[KeyAction.EnemyArrayNumber].Y -= 30;
            TimerProgram.mAttackAnimeEnemy = false;
            EnemyAttack_MoveCount = 0;
        }
    }
    /// <summary>
    /// Calls alternate between stepping the player 80 right and 30 up and stepping it back. The
    /// return step also clears Battle.PlayerAttack so the calls stop.
    /// </summary>
    public static void PlayerAttack_Move() {//移動はRect
        if (!TimerProgram.mAttackAnime) {
            Battle.mPlayer.X += 80;
            Battle.mPlayer.Y -= 30;
            TimerProgram.mAttackAnime = true;
        }
        else if (TimerProgram.mAttackAnime) {
            Battle.mPlayer.X -= 80;
            Battle.mPlayer.Y += 30;
            Battle.PlayerAttack = false;
            TimerProgram.mAttackAnime = false;
        }
    }
    /// <summary>
    /// Each call flips mEnemyFlashAnime and sets Image_S to 0 (hidden) or 1 (shown), and each shown
    /// frame raises mEnemyFlashNumber. Starting from 0 with the flag false, the calls go hide, show
    /// (1), hide, show (2). If a target has HP 0, death is set, and one more call hides that enemy
    /// and its HP bar, raises the count to 3 and plays the death sound.
    /// </summary>
    public static void EnemyFlash_Flash() {
        int Flash;
        if (TimerProgram.mEnemyFlashNumber < 2 || TimerProgram.death) {
            if (TimerProgram.mEnemyFlashAnime) {
                TimerProgram.mEnemyFlashAnime = false;
                Flash = 1;//1は、表示する
            }
            else {
                TimerProgram.mEnemyFlashAnime = true;
                Flash = 0;//0は、表示しない
            }

            if (SkillList.SkillNumberList[Battle.mMessageLog.mSkillIdx].All) {
                for (int i = 0; i < KeyAction.DamageEnemyArrayNumber.Count; i++) {//ループの中にifがあるとややこしく感じるので、ここにtfを持ってくる
                    // At a count of 2 only defeated targets pass this test, so survivors stay
                    // visible.
                    if (TimerProgram.mEnemyFlashNumber < 2 || Battle.mEnemy[KeyAction.DamageEnemyArrayNumber[i]].mHP == 0) {//マジックナンバーはあまりなくしたくないけど、ここにないと、配列の添字が0から始まるから違和感がある
                        Battle.mEnemy[KeyAction.DamageEnemyArrayNumber[i]].Image_S = Flash;
                        if (TimerProgram.mEnemyFlashNumber == 2) {
                            Battle.mHPBar[KeyAction.DamageEnemyArrayNumber[i] + 1].Image_S = Flash;
                        }
                        if (Battle.mEnemy[KeyAction.DamageEnemyArrayNumber[i]].mHP == 0) {
                            TimerProgram.death = true;
                        }
                    }
                }
            }
            else {
                Battle.mEnemy[KeyAction.EnemyArrayNumber].Image_S = Flash;
                if (TimerProgram.mEnemyFlashNumber == 2) {
                    Battle.mHPBar[KeyAction.EnemyArrayNumber + 1].Image_S = Flash;
                }
                if (Battle.mEnemy[KeyAction.EnemyArrayNumber].mHP == 0) {
                    TimerProgram.death = true;
                }
            }

            // The death clause lets the count pass 2 on a hidden frame, which leaves a defeated
            // enemy hidden.
            if (Flash == 1 || (TimerProgram.death && TimerProgram.mEnemyFlashNumber == 2)) {
                TimerProgram.mEnemyFlashNumber++;
            }
            if (TimerProgram.death && TimerProgram.mEnemyFlashNumber == 3) {
                Program.DeathMP.PlayMP();

                TimerProgram.mEnemyFlashAnime = false;
                TimerProgram.death = false;
            }
        }
    }
    /// <summary>
    /// Calls alternate between hiding and showing the player, and each shown frame is counted. The
    /// second shown frame returns the turn and restarts the cursor blink.
    /// </summary>
    public static void PlayerFlash_Flash() {
        if (!TimerProgram.mPlayerFlashAnime && TimerProgram.mPlayerFlashNumber < 2) {//先攻
            Battle.mPlayer.Image_S = 0;
            TimerProgram.mPlayerFlashAnime = true;
        }
        else if (TimerProgram.mPlayerFlashAnime && TimerProgram.mPlayerFlashNumber < 2) {//後攻
            Battle.mPlayer.Image_S = 1;
            TimerProgram.mPlayerFlashAnime = false;
            TimerProgram.mPlayerFlashNumber++;
            if (TimerProgram.mPlayerFlashNumber == 2) {
                Battle.PlayerTurn = true;
                // The acting enemy's explosion image is cleared when the player's turn returns.
                Battle.mEnemy[KeyAction.EnemyArrayNumber].mExplosionImage = false;
                MarkAnime_Flashing = true;
            }
        }
    }

    /// <summary>
    /// A win or escape resumes the map's looping music and copies the player's remaining HP to the
    /// map; a loss goes to the title. Either way, everyone is refilled and the battle flags are
    /// cleared.
    /// </summary>
    public static void BattleEND() {
        if (Result.Win || Result.Escape) {
            Program.BattleMP.StopMP();
            Program.MapMP[Map.MapIdx].RoopPlayMP();
            Program.MapScene = true;
            Result.Win = false;
            Result.Escape = false;
            Map.HP = Battle.mPlayer.mHP;
            StatusBar.Update(Map.HP);
        }
        else {
            Program.BattleMP.StopMP();
            Program.TitleScene = true;
            Result.Lose = false;
        }
        Battle.mPlayer.mHP = Battle.mPlayer.mMHP;
        Battle.mPlayer.mMP = Battle.mPlayer.mMMP;

        for (int i = 0; i < Battle.mEnemy.Length; i++) {
            Battle.mEnemy[i].mHP = Battle.mEnemy[i].mMHP;//勝利後、常に最大HPだが、カエルの状態異常が一応残っている(僧侶が毒にせずに戦闘を終了し、フィールドの毒状態の緑カエルが、戦闘後に毒状態にならない)
            Battle.mEnemy[i].mMP = 0;
            Battle.mEnemy[i].mExplosion = false;
            Battle.mHPBar[i + 1].BarHPupdate(Battle.mEnemy[i].mHP, Battle.mEnemy[i].mMP);
        }
        Battle.mHPBar[0].BarHPupdate(Battle.mPlayer.mHP, Battle.mPlayer.mMP);

        // Removes mEnemy.Length + mHPBar.Length entries starting at index 2, which keeps the back
        // image and the player added by the constructor.
        Battle.mBattleDraw.RemoveRange(2, Battle.mEnemy.Length + Battle.mHPBar.Length);
        MessageLog.mAttack = true;
        MessageLog.mDefense = false;
        MessageLog.mEscape = false;
        MessageLog.mMark_Y = 393;

        // Clearing these stops the battle animations and this countdown from running again.
        Battle.EndTurn = false;
        Program.BattleScene = false;
        TimerProgram.mReturnTitle = false;
    }
}
