namespace Velrolia.CodyCross.Controller.MenuBottom
{
    /// <summary>
    /// The bar that holds the tabs: each tab registers its button and reports clicks by its index.
    /// </summary>
    public interface ITabButtonHandler
    {
        void AddTabButton(TabButton tabButton);
        void OnTabButtonClick(int index);
    }
}
