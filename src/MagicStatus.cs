/*
 * Spell side effects are MagicStatus subclasses whose Action receives the caster (atker) and the
 * target (atkee). IsSuccess treats rate as a percent: rate 20 passes when a draw from 0 to 9999
 * falls below 2000, a 20% chance, and rate 100 always passes. Only StunStatus rolls. Reflect and
 * defence apply to the caster unconditionally, and expel applies to the target together with
 * DoStun(2).
 */
using UnityEngine;

public abstract class MagicStatus {
  public abstract void Action(Player atker, Player atkee);
  public bool IsSuccess(float rate)
  {
    // The int overload of Random.Range is used here, so 10000 is excluded and r is a whole number
    // from 0 to 9999.
    float r = Random.Range(0, 10000);
    if (r < rate*100) {
      return true;
    }
    return false;
  }
}

public class StunStatus : MagicStatus {
  private float _Rate;
  private float _Time;
  public StunStatus(float rate, float time)
  {
    _Rate = rate;
    _Time = time;
  }

  public override void Action(Player atker, Player atkee)
  {
    if (IsSuccess(_Rate)) {
      atkee.DoStun(_Time);
    }
  }
}

public class ReflectStatus : MagicStatus {
  private float _Rate;
  private float _Time;
  public ReflectStatus(float rate, float time)
  {
    _Rate = rate;
    _Time = time;
  }

  public override void Action(Player atker, Player atkee)
  {
    atker.DoReflectRate(_Rate, _Time);
  }
}

public class DefendStatus : MagicStatus {
  private float _Def;
  private float _Time;
  public DefendStatus(float def, float time)
  {
    _Def = def;
    _Time = time;
  }

  public override void Action(Player atker, Player atkee)
  {
    atker.DoDefRate(_Def, _Time);
  }
}

public class ExpelStatus : MagicStatus {
  public ExpelStatus()
  {
  }

  public override void Action(Player atker, Player atkee)
  {
    atkee.DoExpel();
    atkee.DoStun(2);
  }
}
