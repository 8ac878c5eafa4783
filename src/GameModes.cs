public static class GameModes
{
    // Chosen on the mode screen.
    public static bool Breadinfection;
    public static bool BreadinfectionParty;
}
