using UnityEngine;

// Runs the working side of a producing item each second (playerBuilder.LoadIdleLogics): the
// production itself is playerBuilder.productiveItem's; here the item is shown operating while
// it is still a producer.
public class itemComponentHandler : MonoBehaviour
{
    public static itemComponentHandler self;

    void Awake()
    {
        self = this;
    }

    public void doOperation(cord pos)
    {
        furnitureAnimator.ExecuteToggleAnimation(pos, builderUI.productiveItem.Contains(playerBuilder.getItemID(pos)));
    }
}
