// The station's decisions taken each second (playerBuilder.LoadIdleLogics): once no hostile is
// left, the alert that guards rally to (builderUI.alertAtCell) is stood down.
public static class decisionActions
{
    public static void actionFrame()
    {
        if (playerBuilder.cellInRange(playerBuilder.self.alert) && !mob.HostilesOnScene())
        {
            playerBuilder.self.alert = new cord(-1, -1, -1);
        }
    }
}
