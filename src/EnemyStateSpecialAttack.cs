/*
 * Enemy state that plays the special-attack animation on entry and records which special attack
 * the player started. When that attack's damage arrives, it switches to the vulnerable state,
 * tagged with that cause and type, and then hands it the hit.
 */
using UnityEngine;
using CombatEnums;

public class EnemyStateSpecialAttack : EnemyController.EnemyState
{
    private EnemyFightStyleData.EnemyStateSpecialAttackData _specialAttackStateData;
    private SpecialAttackType _specialAttackType = SpecialAttackType.None;

    public override void OnEnterState()
    {
        _specialAttackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateSpecialAttack;
        _owner.AnimationWrapper.Play(_specialAttackStateData.AnimSpecialAttack, _specialAttackStateData.AnimSpecialAttackTime);
    }

    public override void OnExitState()
    {
        _specialAttackStateData = null;
        _specialAttackType = SpecialAttackType.None;
    }

    public override void PlayerStartedSpecialAttack(SpecialAttackType specialAttackType)
    {
        _specialAttackType = specialAttackType;
    }

    public override void PlayerSpecialAttackApplyDamage(PlayerAttack playerAttack)
    {
        // Cause and type are set before the switch, and Attacked is called after it, so the hit
        // reaches the vulnerable state.
        _owner.StateVulnerable.SetVulnerableCause(VulnerableCause.SpecialAttack, _specialAttackType);
        _fsm.SetState(_owner.StateVulnerable);
        
        _owner.StateVulnerable.Attacked(playerAttack);
    }
}
