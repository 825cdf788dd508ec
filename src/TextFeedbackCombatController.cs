#define GENERATING_TEXT_FEEDBACKS
using UnityEngine;

public class TextFeedbackCombatController : MonoBehaviour
{
	private TextFeedback[] _textFeedbacks;

	public TextFeedback _outOfStamina;
	[TextId]
	public string _outOfStaminaTextId;

	public TextFeedback _regularBlockSuccessful;
	[TextId]
	public string _regularBlockSuccessfulTextId;

	public TextFeedback _regularBlockFail;
	[TextId]
	public string _regularBlockFailTextId;

	public TextFeedback _lastBlockSuccessful;
	[TextId]
	public string _lastBlockSuccessfulTextId;

	public TextFeedback _lastBlockFail;
	[TextId]
	public string _lastBlockFailTextId;

	public TextFeedback _dodgeSuccessful;
	[TextId]
	public string _dodgeSuccessfulTextId;

	public TextFeedback _dodgeFail;
	[TextId]
	public string _dodgeFailTextId;

	public TextFeedback _dodgeLastSuccessful;
	[TextId]
	public string _dodgeLastSuccessfulTextId;

	public TextFeedback _dodgeLastFail;
	[TextId]
	public string _dodgeLastFailTextId;

	public TextFeedback _parrySuccessful;
	[TextId]
	public string _parrySuccessfulTextId;

	public TextFeedback _parryFail;
	[TextId]
	public string _parryFailTextId;

	public TextFeedback _parryLastSuccessful;
	[TextId]
	public string _parryLastSuccessfulTextId;

	public TextFeedback _parryLastFail;
	[TextId]
	public string _parryLastFailTextId;

	public TextFeedback _scratch;
	[TextId]
	public string _scratchTextId;

	public TextFeedback _goodHit;
	[TextId]
	public string _goodHitTextId;
	[TextId]
	public string _criticalHitTextId;

	public TextFeedback _hitCounter;
	[TextId]
	public string _hitCounterTextId;

	public TextFeedback _hit;
	[TextId]
	public string _hitTextId;
	[TextId]
	public string _hitsTextId;

	public TextFeedback _lastAttack;
	[TextId]
	public string _lastAttackId1;
	[TextId]
	public string _lastAttackId2;
	[TextId]
	public string _lastAttackId3;

	public TextFeedback _attackMissed;
	[TextId]
	public string _attackMissedTextId;

	public TextFeedback _attackBlocked;
	[TextId]
	public string _attackBlockedTextId;

	public TextFeedback _special;
	[TextId]
	public string _specialTextId;

	public TextFeedback _victory;
	[TextId]
	public string _victoryTextId;

	public TextFeedback _lost;
	[TextId]
	public string _lostTextId;

	public TextFeedback _healthPotion;
	[TextId]
	public string _healthPotionId;

	public TextFeedback _attackPowerPotion;
	[TextId]
	public string _attackPowerPotionId;

	public TextFeedback _staminaPotion;
	[TextId]
	public string _staminaPotionId;

	public TextFeedback _fullHealth;
	[TextId]
	public string _fullHealthId;

	public TextFeedback _crowd;
	[TextId]
	public string _crowdTextId1;
	[TextId]
	public string _crowdTextId2;
	[TextId]
	public string _crowdTextId3;

	private bool _enable = true;

	public void Awake ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		_textFeedbacks = new TextFeedback[28];
		_textFeedbacks[0] = _outOfStamina;
		_textFeedbacks[1] = _regularBlockSuccessful;
		_textFeedbacks[2] = _regularBlockFail;
		_textFeedbacks[3] = _lastBlockSuccessful;
		_textFeedbacks[4] = _lastBlockFail;
		_textFeedbacks[5] = _dodgeSuccessful;
		_textFeedbacks[6] = _dodgeFail;
		_textFeedbacks[7] = _dodgeLastSuccessful;
		_textFeedbacks[8] = _dodgeLastFail;
		_textFeedbacks[9] = _parrySuccessful;
		_textFeedbacks[10] = _parryFail;
		_textFeedbacks[11] = _parryLastSuccessful;
		_textFeedbacks[12] = _parryLastFail;
		_textFeedbacks[13] = _scratch;
		_textFeedbacks[14] = _goodHit;
		_textFeedbacks[15] = _hitCounter;
		_textFeedbacks[16] = _hit;
		_textFeedbacks[17] = _lastAttack;
		_textFeedbacks[18] = _attackMissed;
		_textFeedbacks[19] = _attackBlocked;
		_textFeedbacks[20] = _special;
		_textFeedbacks[21] = _victory;
		_textFeedbacks[22] = _lost;
		_textFeedbacks[23] = _healthPotion;
		_textFeedbacks[24] = _attackPowerPotion;
		_textFeedbacks[25] = _staminaPotion;
		_textFeedbacks[26] = _fullHealth;
		_textFeedbacks[27] = _crowd;
		#endif
	}

	public void OutOfStamina (bool isStaminaOut)
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable && isStaminaOut)
		{
			_outOfStamina.SetText(_outOfStaminaTextId);
			_outOfStamina.Show();
		}
		#endif
	}

	public void RegularBlockSuccessful ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_regularBlockSuccessful.SetText(_regularBlockSuccessfulTextId);
			_regularBlockSuccessful.Show();
		}
		#endif
	}

	public void RegularBlockFail ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_regularBlockFail.SetText(_regularBlockFailTextId);
			_regularBlockFail.Show();
		}
		#endif
	}

	public void LastBlockSuccessful ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_lastBlockSuccessful.SetText(_lastBlockSuccessfulTextId);
			_scratch.HideNow();
			_lastBlockSuccessful.Show();
		}
		#endif
	}

	public void LastBlockFail ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_lastBlockFail.SetText(_lastBlockFailTextId);
			_lastBlockFail.Show();
		}
		#endif
	}

	public void DodgeSuccessful ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_dodgeSuccessful.SetText(_dodgeSuccessfulTextId);
			_dodgeSuccessful.Show();
		}
		#endif
	}

	public void DodgeFail ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_dodgeFail.SetText(_dodgeFailTextId);
			_dodgeFail.Show();
		}
		#endif
	}

	public void DodgeLastSuccessful ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_dodgeLastSuccessful.SetText(_dodgeLastSuccessfulTextId);
			_scratch.HideNow();
			_dodgeLastSuccessful.Show();
		}
		#endif
	}

	public void DodgeLastFail ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_dodgeLastFail.SetText(_dodgeLastFailTextId);
			_dodgeLastFail.Show();
		}
		#endif
	}

	public void ParrySuccessful ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_parrySuccessful.SetText(_parrySuccessfulTextId);
			_parrySuccessful.Show();
		}
		#endif
	}

	public void ParryFail ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_parryFail.SetText(_parryFailTextId);
			_parryFail.Show();
		}
		#endif
	}

	public void ParryLastSuccessful ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_parryLastSuccessful.SetText(_parryLastSuccessfulTextId);
			_scratch.HideNow();
			_parryLastSuccessful.Show();
		}
		#endif
	}

	public void ParryLastFail ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_parryLastFail.SetText(_parryLastFailTextId);
			_parryLastFail.Show();
		}
		#endif
	}

	public void Scratch ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_scratch.SetText(_scratchTextId);
			_scratch.Show();
		}
		#endif
	}

	public void Attack (float hitCount, bool critical)
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			if (critical) 
			{
				_goodHit.SetText(_criticalHitTextId);
			} 
			else 
			{
				_goodHit.SetText(_goodHitTextId);
			}

			_goodHit.Show();

			HideAttackNow();

			if (hitCount > 1f)
			{
				_hitCounter.SetText(string.Format(LocaleManager.GetString(_hitCounterTextId), hitCount));
				_hitCounter.Show();

				_hit.SetText(_hitsTextId);
				_hit.Show();
			}
		}
		#endif
	}

	public void LastAttack (int lastAttackSize, int hitCount)
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			Attack(hitCount, false);

			string lastAttackId = string.Empty;
			switch (lastAttackSize)
			{
				case 3:
					lastAttackId = _lastAttackId1;
					break;
				case 4:
					lastAttackId = _lastAttackId2;
					break;
				case 5:
					lastAttackId = _lastAttackId3;
					break;
				default:
					lastAttackId = _lastAttackId1;
					break;
			}

			_lastAttack.SetText(string.Format(LocaleManager.GetString(lastAttackId), lastAttackSize));
			_lastAttack.Show();
		}
		#endif
	}

	public void AttackMissed ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_attackMissed.SetText(_attackMissedTextId);
			_attackMissed.Show();
		}
		#endif
	}

	public void AttackBlocked ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_attackBlocked.SetText(_attackBlockedTextId);
			_attackBlocked.Show();
		}
		#endif
	}

	public void Special (int specialLevel)
	{
		#if GENERATING_TEXT_FEEDBACKS
		_special.SetText(string.Format(LocaleManager.GetString(_specialTextId), specialLevel));
		_special.Show();
		#endif
	}

	public void PlayerVictory ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		_victory.SetText(_victoryTextId);
		_victory.Show();
		#endif
	}

	public void PlayerLost ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		_lost.SetText(_lostTextId);
		_lost.Show();
		#endif
	}

	public void HidePlayerLost ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		_lost.Hide();
		#endif
	}

	public void HidePlayerVictory ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		_victory.Hide();
		#endif
	}

	public void HealthPotion ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_healthPotion.SetText(_healthPotionId);
			_healthPotion.Show();
		}
		#endif
	}

	public void AttackPowerPotion ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_attackPowerPotion.SetText(_attackPowerPotionId);
			_attackPowerPotion.Show();
		}
		#endif
	}

	public void StaminaPotion ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_staminaPotion.SetText(_staminaPotionId);
			_staminaPotion.Show();
		}
		#endif
	}

	public void FullHealthWarning ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			_fullHealth.SetText(_fullHealthId);
			_fullHealth.Show();
		}
		#endif
	}

	public void Crowd (int level)
	{
		#if GENERATING_TEXT_FEEDBACKS
		if (_enable)
		{
			string crowdId = string.Empty;
			switch (level)
			{
				case 0:
					crowdId = _crowdTextId1;
					break;
				case 1:
					crowdId = _crowdTextId2;
					break;
				case 2:
					crowdId = _crowdTextId3;
					break;
			}

			_crowd.SetText(crowdId);
			_crowd.Show();
		}
		#endif
	}

	public void Pause ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		_enable = false;
		for (int i = 0; i < _textFeedbacks.Length; i++)
		{
			_textFeedbacks[i].Pause();
		}
		#endif
	}

	public void Resume ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		_enable = true;
		for (int i = 0; i < _textFeedbacks.Length; i++)
		{
			_textFeedbacks[i].Resume();
		}
		#endif
	}

	public void Hide ()
	{
		#if GENERATING_TEXT_FEEDBACKS
		for (int i = 0; i < _textFeedbacks.Length; i++)
		{
			_textFeedbacks[i].HideNow();
		}
		#endif
	}

	public void Enable (bool enable)
	{
		_enable = enable;
		if (!enable) 
		{
			Hide ();
		}
	}

	void HideAttackNow()
	{
		#if GENERATING_TEXT_FEEDBACKS
		_lastBlockSuccessful.HideNow();
		_dodgeLastSuccessful.HideNow();
		_parryLastSuccessful.HideNow();
		#endif
	}

	public void Restart ()
	{
		Hide ();
		Resume ();
	}
}
