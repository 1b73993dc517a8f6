namespace landavik.Common.Enums
{
    /// <summary>
    /// Типы документов пользователя
    /// </summary>
    public enum DocumentTypesEnum
    {
        /// <summary>
        /// Изображние производителя для N1
        /// </summary>
        ProductPicture,
        /// <summary>
        /// Скан чека N8
        /// </summary>
        ReceiptPicture,
        Product = ProductPicture, PRODUCT = ProductPicture, ReceiptInvoice = ReceiptPicture, Receipt = ReceiptPicture, INVOICE = ReceiptPicture
    }
}
