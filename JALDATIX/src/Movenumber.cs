/// <summary>
/// Pairs a DineArea with a bUsing flag; Reset clears the flag and, when an area is present, clears
/// the area.
/// </summary>
public class Movenumber
{
    public DineArea dineArea;
    public bool bUsing;

    public Movenumber(DineArea dineArea)
    {
        this.dineArea = dineArea;
        bUsing = false;
    }

    public void Reset()
    {
        bUsing = false;
        if (dineArea != null)
        {
            dineArea.Clear();
        }
    }
}
