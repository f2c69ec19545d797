/// <summary>
/// Program subclass whose constructor replaces the title, map and battle objects after the base
/// constructor runs.
/// </summary>
class Reset:Program {
    public Reset() {
        mTitle = new Title();
        mMap = new Map();
        mBattle = new Battle();
    }
}
