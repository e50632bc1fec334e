namespace Evvoto.Mobile.Core.ViewModel.Product
{
    public enum ProductDetailType
    {
        Optional,
        Required,
        RequiredAndUnique,
        MultipleAvailable,
        Single
    }
}
