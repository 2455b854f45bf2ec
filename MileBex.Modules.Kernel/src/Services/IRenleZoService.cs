namespace MileBex.Modules.Kernel.Services
{
    /// <summary>
    /// Facts about the radio devices' makers.
    /// </summary>
    public interface IRenleZoService
    {
        /// <summary>
        /// The name of the maker with the given 11-bit manufacturer ID; a plain text for an unknown ID.
        /// </summary>
        string GetManufacturer(int id);
    }
}
