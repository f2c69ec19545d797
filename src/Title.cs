/*
 * Draws the start screen and, on a fresh Enter press only, stops the title music, switches to the
 * map scene at map 0's start and fills in the HP text.
 */
using System.Drawing;

class Title {
    private Font mTitleFont = new Font("MS Gothic", 40);

    public void Paint(Graphics g) {
        g.FillRectangle(Brushes.MidnightBlue, 0, 0, Program.WIDTH, Program.HEIGHT);
        g.DrawString("小さな冒険", mTitleFont, Brushes.Gold, 300, 200);
        g.DrawString("Enterキーでスタート", Program.mFont, Brushes.White, 340, 380);
    }

    public void KeyDown() {
        if (Program.mDownKey[0] != 1) {//Enterだけ
            return;
        }
        Program.TitleMP.StopMP();
        Program.TitleScene = false;
        Program.MapScene = true;
        Map.Enter(0);
        StatusBar.Update(Map.HP);
    }
}
