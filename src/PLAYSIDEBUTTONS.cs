/// <summary>
/// The download button a skin shows on character select. CharacterSelect hides the first five at
/// start, so the ones it switches (BOUNCY, ICY) must stay among them; NONE shows no button.
/// </summary>
public enum PLAYSIDEBUTTONS
{
    TENNIS,
    BOUNCY,
    FISHY,
    CTA,
    ICY,
    BOULDER,
    ICARUS,
    NONE
}
