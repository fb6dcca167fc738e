/// <summary>
/// Two values for a player's gender, Male and Female.
/// </summary>
public enum PlayerGender
{
    Male,
    Female
}
