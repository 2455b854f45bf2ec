namespace MileBex{
    /// <summary>
    /// Shell window contract; SetModel links it to its ShellPresenter.
    /// </summary>
    public interface IShellView {
        void ShowView();        
        void SetModel(ShellPresenter model);
    }
}
