/// <summary>
/// Abstract base whose constructor only forwards to the Nullable base.
/// </summary>
public abstract class ListDataBase : Nullable
{
    protected ListDataBase()
        : base()
    {

    }

}
