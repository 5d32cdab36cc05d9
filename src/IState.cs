public interface IState
{
    /// <summary>
    /// startState and endState bracket the per-frame update, updateGUI and input calls.
    /// </summary>
    void startState();
    void endState();
    // abstractize Update to allow for true unity-style main loop
    // this is because apparently c# structures such as while(true)... sleep... are illegal or not working the way you'd expect :(
    void update(float dt);
    // collect gui() and input() to updateGUI() and input
    void updateGUI(); // not abstract as only main states include a management system or a gui.
    void input();
}
