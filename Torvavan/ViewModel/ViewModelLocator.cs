/*
 * Holds one shared set of view models behind the static Instance and starts quote polling when a
 * login succeeds; Cleanup stops both timers, and Reset swaps in a fresh set.
 */
namespace Torvavan.ViewModel
{
    /// <summary>
    /// 全局共享的视图模型
    /// </summary>
    public class ViewModelLocator
    {
        public static ViewModelLocator Instance { get; private set; } = new ViewModelLocator();

        public UserViewModel UserVM { get; } = new UserViewModel();
        public UserCenterViewModel UserCenterVM { get; } = new UserCenterViewModel();
        public SymbolViewModel SymbolVM { get; } = new SymbolViewModel();
        public QuotationViewModel QuotationVM { get; } = new QuotationViewModel();
        public TradeMethodViewModel TradeMethodVM { get; } = new TradeMethodViewModel();

        public ViewModelLocator()
        {
            // 登录成功后开始轮询行情
            UserVM.OnLoginEvent += result =>
            {
                // A null result means the login threw.
                if (result != null && result.Success)
                {
                    QuotationVM.Start();
                }
            };
        }

        /// <summary>
        /// 当前登录用户的 ID
        /// </summary>
        public int UserID
        {
            // This is 0 when no one is logged in.
            get { return UserVM.User == null ? 0 : UserVM.User.userID; }
        }

        /// <summary>
        /// 停止心跳和行情轮询
        /// </summary>
        public static void Cleanup()
        {
            Instance.UserVM.Stop();
            Instance.QuotationVM.Stop();
        }

        /// <summary>
        /// 换一套新的视图模型
        /// </summary>
        public static void Reset()
        {
            // Replaces the whole set with new view models and a new login subscription; any object
            // still holding the old view models keeps them.
            Instance = new ViewModelLocator();
        }
    }
}
