/*
 * Counts turns for a debuff skill and calls the callback on every turn once ElapsedTurn reaches
 * skillData.Value; with Value 2, that starts on the second turn.
 */
using UnityEngine;

public class DebufferData : Nullable
{
    public EASkillData skillData;
    public int ElapsedTurn;

    public DebufferData( EASkillData data )
    {
        skillData = data;
        ElapsedTurn = 0;
    }

    public void Turn( System.Action finishedCallback )
    {
        ElapsedTurn++;
        if( skillData.Value <= ElapsedTurn )
        {
            if( null != finishedCallback )
                finishedCallback();
        }
    }
}
