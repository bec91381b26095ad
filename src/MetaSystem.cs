/*
 * Loads the saved meta-game progress that lives outside the scene objects: the currencies and the
 * unlocked characters. The tank loads its own save when it starts.
 */
public static class MetaSystem
{
    public static void Load()
    {
        Inventory.Load();
        CharacterSelect.LoadUnlockedCharacters();
    }
}
