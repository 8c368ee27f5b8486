/*
 * Declares the data and ordering operations the app resolves through DependencyService. These
 * cover offices, categories, menu items, promotions, choice groups and delivery areas, as well as
 * merchant status, opening times, payment types and the current order type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelvoLix.Infrastructure;
using BelvoLix.ViewModels;

namespace BelvoLix.Services
{
    public interface IDataService
    {
        Task<List<Office>> GetOffices(Func<Office, bool> expression);
        Task<List<Category>> GetCategoriesAsync(Func<Category, bool> expression);
        Task<Category> GetCategoryAsync(string id);
        Task<List<MenuItem>> GetItemsAsnyc(Func<MenuItem, bool> expression);
        Task<MenuItem> GetItemAsnyc(string id);
        bool ShouldShowSpin2Win();
        bool IsMerchantOpen();
        List<PaymentType> GetPaymentTypes();
        OpeningTime GetOpeningTimes();
        string GetTodaysOpeningHours();
        bool IsJustPickup();
        void SetOrderType(OrderType orderType);
        OrderType GetCurrentOrderType();
        void ShowOrderTypeSelector();
        Task<List<Promotion>> GetPromotions(Func<Promotion, bool> expression);
        /// <summary>
        /// Queries take a Func predicate as their filter; for example, ShoppingCartItem passes x
        /// =&gt; ids.Contains(x.id) here.
        /// </summary>
        Task<List<ChoiceGroup>> GetChoiceGroups(Func<ChoiceGroup, bool> expression);
        List<DeliveryArea> GetDeliveryAreas(Func<DeliveryArea, bool> expression);
        bool IsDeliveryAreaSupported(string postalCode);
    }
}
