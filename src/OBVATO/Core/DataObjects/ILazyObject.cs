namespace OBVATO.Core.DataObjects
{
    public interface ILazy
    {
        Status Save();
        Status Delete();
        bool IsValid();
        bool IsNull();

        void Reset();
    }

    /// <summary>
    /// Cet objet ne doit q'en aucun cas faire une transition vers la base de donnée en acceptant une valeur null ou ""
    /// </summary>
    public interface ILazyObject : ILazy
    {
        bool IsNullAndNoId();
    }
}
