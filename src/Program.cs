/*
 * Hosts the game in a window and drives it from a 50 ms timer. On each tick, onTimer hands control
 * to the title, map or battle scene chosen by static flags, then ages the held-key counters in
 * mDownKey and requests a repaint. OnPaint draws the active scenes into a fixed 900×600 bitmap and
 * scales it into the window. When map HP reaches 0, ProgramTimer runs a countdown back to the
 * title. MediaMP wraps a WPF MediaPlayer for one-shot sounds and looped music.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Media;
using System.Windows.Media;

class MediaMP {
    public Uri _uri;
    private double _vol;
    /// <summary>
    /// One handler serves every instance, because the sender is the player whose media ended, and
    /// that player is rewound and restarted.
    /// </summary>
    private static EventHandler _replay = (sender, ea) => {//終わったら頭から再生
        MediaPlayer p = (MediaPlayer) sender;
        p.Position = TimeSpan.Zero;
        p.Play();
    };
    MediaPlayer m = new MediaPlayer();

    public MediaMP(string uri, double vol) {
        // Files are resolved against the executable's folder rather than the working directory.
        _uri = new Uri("file:///" + Application.StartupPath + "/" + uri);//絶対パス
        _vol = vol;
        // The volume stays 0 until PlayMP or RoopPlayMP applies the stored value.
        m.Volume = 0;//開かれた時の予期せぬ音声を阻止
        m.Open(_uri);
    }

    public void PlayMP() {//一度だけ再生用
        m.Volume = _vol;
        // Rewinding first makes a sound that already played start again from the beginning.
        m.Position = TimeSpan.Zero;
        m.Play();
        Console.WriteLine("Playしたよ！");
    }

    /// <summary>
    /// Registers the shared rewind-and-replay MediaEnded handler, removing it first, so repeated
    /// calls leave one.
    /// </summary>
    public void RoopPlayMP() {//ループ再生用
        Console.WriteLine("RoopPlayMP ST");
        m.MediaEnded -= _replay;//二重登録しない
        m.MediaEnded += _replay;
        m.Volume = _vol;
        m.Play();
        Console.WriteLine("RoopPlayしたよ！");
    }

    public void PauseMP() {
        m.Pause();
    }

    public void StopMP() {
        m.Stop();
        Console.WriteLine("Stopしたよ！");
    }

}
/// <summary>
/// The timer method calls Timer_Tick on every tick while DeathFlag is set. The limit is checked
/// before the increment, so the return to the title comes on the eleventh call, and HP is refilled
/// to Map.MHP.
/// </summary>
class ProgramTimer {
    public static bool DeathFlag = false;
    public static int DeathLimit = 0;
    public static void Timer_Tick() {//ゲームオーバー時
        if (DeathLimit == 10) {
            Program.TitleScene = true;
            Program.MapScene = false;
            Program.BattleScene = false;
            Map.HP = Map.MHP;
            StatusBar.Update(Map.HP);
            DeathFlag = false;
            DeathLimit = 0;
        }
        if (DeathFlag) {
            DeathLimit++;
        }
    }
}
class Program : Form {
    public static MediaMP[] MapMP = new MediaMP[] {
        new MediaMP("music\\Town_BGM.mp3", 0.3),
        new MediaMP("music\\天翔る飛空艇.mp3", 0.09)
    };
    public static MediaMP TitleMP = new MediaMP("music\\～傷だらけの再開～.mp3", 0.150);
    public static MediaMP EndTitleMP = new MediaMP("music\\EndTitle.mp3", 0.100);
    public static MediaMP MeetEnemyMP = new MediaMP("music\\MeetEnemy.mp3", 0.200);
    public static MediaMP[] BattleAttackVoiceMP = new MediaMP[] {
        new MediaMP("music\\「とう！」.mp3", 0.250),
        new MediaMP("music\\「甘い！」.mp3", 0.250),
        new MediaMP("music\\「くらえ！」.mp3", 0.250)
    };//open関数で音割れ対策をすると、その後のStopは効かない
    public static MediaMP BattleStartVoiceMP = new MediaMP("music\\「さあ、行くぞ！」.mp3", 0.300);
    public static MediaMP BattleMysteryVoiceMP = new MediaMP("music\\「受けてみろ！奥義！」.mp3", 0.300);
    public static MediaMP BattleWinVoiceMP = new MediaMP("music\\「やった！」.mp3", 0.300);
    public static MediaMP BattleEscapeVoiceMP = new MediaMP("music\\「これは強敵だな…！」.mp3", 0.300);
    public static MediaMP BattleMP = new MediaMP("music\\音速ゴキブリとの戦い.mp3", 0.070);
    public static MediaMP WindowOpenMP = new MediaMP("music\\Open_Window.mp3", 0.150);
    public static MediaMP WindowCloseMP = new MediaMP("music\\Close_Window.mp3", 0.150);
    public static MediaMP WindowMoveMP = new MediaMP("music\\Move_Window.mp3", 0.110);
    public static MediaMP EnemyDamageMP = new MediaMP("music\\damage02.mp3", 0.120);
    public static MediaMP EnemyAttackMP = new MediaMP("music\\enemy-attack.mp3", 0.120);
    public static MediaMP DeathMP = new MediaMP("music\\teki-syoumetsu.mp3", 0.100);
    public static MediaMP EscapeMP = new MediaMP("music\\tousou-01.mp3", 0.100);
    public static MediaMP ExplosionMP = new MediaMP("music\\Explosion.mp3", 0.100);
    public static MediaMP HeelMP = new MediaMP("music\\kaifuku.mp3", 0.100);
    public static MediaMP PoisonMP = new MediaMP("music\\poison.mp3", 0.100);
    public static MediaMP FootstepMP = new MediaMP("music\\Footstep.mp3", 0.100);

    /// <summary>
    /// This is the Windows Forms timer, so Tick runs on the UI thread along with the key and paint
    /// handlers.
    /// </summary>
    public static Timer tm = new Timer();
    public static int WIDTH = 900;
    public static int HEIGHT = 600;
    public static int Player_MHP = 100;//Player最大HP
    public static int Player_HP = 100;
    public static Font mFont = new Font("MS Gothic", 16);//文字
    /// <summary>
    /// Scenes always draw at this fixed size, and OnPaint scales the result to the window.
    /// </summary>
    public static Bitmap mScreen = new Bitmap(WIDTH, HEIGHT);//仮想画面(スクリーン)
    public static bool TitleScene = true;
    public static bool MapScene = false;
    public static bool MapMenuScene = false;
    public static bool BattleScene = false;
    public static bool KeyDown_Now = false;//KeyDownの動作をスキップできるようにする
    public static bool RepetitionMove = false;//キーを押しっぱなしで移動
    public Title mTitle = new Title();
    public Battle mBattle = new Battle();
    public Map mMap = new Map();
    public MapResource mMapRes = new MapResource();
    public static int[] mDownKey = new int[7];//キーが押されているかの判定([0]Return, [1]↑, [2]←, [3]↓, [4]→, [5]Space, [6]Shift)

    public Program() {
        ClientSize = new Size(WIDTH, HEIGHT);//client領域の大きさ
        DoubleBuffered = true;
        // At 50 ms per tick, tick counts elsewhere convert at 20 per second.
        tm.Interval = 50;
        tm.Tick += new EventHandler(timer);//イベントハンドラ
        tm.Start();
        TitleMP.RoopPlayMP();
        Console.WriteLine(EnemyDamageMP._uri);
    }

    void timer(object sender, EventArgs e) {
        onTimer();

        // The first tick with Map.HP at or below 0 sets DeathFlag and stops the map music. The
        // flag keeps the countdown going even after HP is refilled.
        if (Map.HP <= 0 || ProgramTimer.DeathFlag) {//ゲームオーバー時
            if (!ProgramTimer.DeathFlag) {
                ProgramTimer.DeathFlag = true;
                MapMP[Map.MapIdx].StopMP();
            }
            ProgramTimer.Timer_Tick();
            Invalidate();
        }
        else {
            Invalidate();//invalidateはOnPaintを呼ぶ(DrawとかClearとかいらない)
        }
    }

    protected override void OnLoad(EventArgs e) {
    }

    protected override void OnKeyDown(KeyEventArgs e) {
        if (e.KeyCode == Keys.Return) {
            // Incrementing rather than setting means auto-repeat pushes a held key past 1, so code
            // that acts on 1 fires only for a fresh press.
            mDownKey[0]++;
        }
        if (e.KeyCode == Keys.Up) {
            mDownKey[1]++;
        }
        if (e.KeyCode == Keys.Left) {
            mDownKey[2]++;
        }
        if (e.KeyCode == Keys.Down) {
            mDownKey[3]++;
        }
        if (e.KeyCode == Keys.Right) {
            mDownKey[4]++;
        }
        if (e.KeyCode == Keys.Space) {
            mDownKey[5]++;
        }
        if (e.KeyCode == Keys.ShiftKey) {
            mDownKey[6]++;
        }


    }

    protected override void OnKeyUp(KeyEventArgs e) {
        if (e.KeyCode == Keys.Return) {
            // A release returns the key to 0, so the next press reads as 1 again.
            mDownKey[0] = 0;
        }
        if (e.KeyCode == Keys.Up) {
            mDownKey[1] = 0;
        }
        if (e.KeyCode == Keys.Left) {
            mDownKey[2] = 0;
        }
        if (e.KeyCode == Keys.Down) {
            mDownKey[3] = 0;
        }
        if (e.KeyCode == Keys.Right) {
            mDownKey[4] = 0;
        }
        if (e.KeyCode == Keys.Space) {
            mDownKey[5] = 0;
        }
        if (e.KeyCode == Keys.ShiftKey) {
            mDownKey[6] = 0;
        }

    }

    protected override void OnPaint(PaintEventArgs e) {//直前にKeyDownやOnTimerが起こる(Invalidateを呼ぶ(関数)では起こらない)
        Graphics g = Graphics.FromImage(mScreen);//g == mScreen.Graphics | mScreenに直接描くことができる
        // Nothing is drawn while HP is 0 or less, but the bitmap's Graphics is still disposed.
        if (Map.HP <= 0) {
            g.Dispose();
            return;
        }
        else {
            if (TitleScene == true) {
                mTitle.Paint(g);
            }
            if (MapScene == true) {
                mMap.Paint(g);
            }
            if (BattleScene == true) {
                mBattle.Paint(g);
            }
            // Keeps the aspect ratio and centres the image: a 1200×600 client gives rate min(1.33,
            // 1) = 1, so the screen is drawn at x 150, y 0, size 900×600.
            float rate = Math.Min((float)ClientSize.Width / WIDTH, (float)ClientSize.Height / HEIGHT);
            e.Graphics.DrawImage(mScreen, ClientSize.Width / 2 - WIDTH * rate / 2, ClientSize.Height / 2 - HEIGHT * rate / 2, WIDTH * rate, HEIGHT * rate);
            g.Dispose();
        }
    }

    protected override void OnSizeChanged(EventArgs e) {
        Invalidate();
    }

    public void onTimer() {
        if (TitleScene == true) {
            mTitle.KeyDown();
            // While the title shows, map and battle HP and MP are refilled every tick, so a new
            // game starts full.
            Map.HP = Player_MHP;
            Battle.mPlayer.mHP = Player_MHP;
            Battle.mPlayer.mMP = Battle.mPlayer.mMMP;
        }
        else if (MapScene == true || RepetitionMove) {
            Map.KeyDown();
        }
        else if (BattleScene == true) {
            mBattle.KeyDown();
        }
        // This runs after the scene has read mDownKey, so a new press is seen as 1 on its first
        // tick and as 2 or more while held.
        for (int i = 0; i < mDownKey.Length; i++) {
            if (mDownKey[i] > 0) {//押下をチェック
                mDownKey[i]++;
            }
        }
        Invalidate();//常に更新する方が手間が少ないかと思う
    }

    public static void Main() {
        Application.Run(new Program());
    }
}
