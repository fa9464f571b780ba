/*
 * One hit or heal passed to EAAnimal.AddHP and on to the damage numbers: Damage is negative for
 * damage and positive for healing. The flags say whether it came from a boss skill, whether the hit
 * and damage animations show, whether it missed and whether the hit sound plays.
 */
public class AttackData
{
    public float Damage { get; private set; }
    public bool isCritical { get; private set; }
    public int HitCount { get; private set; }
    public EAAnimalData.UnitType AttackUnitType { get; private set; }
    public bool isBoss { get; private set; }
    public bool isSkill { get; private set; }
    public bool isHitAnimation { get; private set; }
    public bool isAnimation { get; private set; }
    public bool Miss { get; private set; }
    public bool isPlaySound { get; private set; }

    public AttackData(float damage, bool isCritical, int hitCount, EAAnimalData.UnitType attackUnitType, bool isBoss = false, bool isSkill = false,
        bool isHitAnimation = true, bool isAnimation = true, bool miss = false, bool isPlaySound = true)
    {
        Damage = damage;
        this.isCritical = isCritical;
        HitCount = hitCount;
        AttackUnitType = attackUnitType;
        this.isBoss = isBoss;
        this.isSkill = isSkill;
        this.isHitAnimation = isHitAnimation;
        this.isAnimation = isAnimation;
        Miss = miss;
        this.isPlaySound = isPlaySound;
    }
}
