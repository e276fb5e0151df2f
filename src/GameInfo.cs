/// <summary>
/// The sound settings that SoundMannager loads, applies and saves.
/// </summary>
public static class GameInfo
{
    public static bool effect_sound_mute;
    public static bool bg_music_mute;
}
