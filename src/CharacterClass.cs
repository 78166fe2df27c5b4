/// <summary>
/// The two playable classes a character can be.
/// </summary>
public enum CharacterClass
{
    Swordsman,
    Mage
}
