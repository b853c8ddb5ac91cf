/*
 * Loads the tradable symbols and, for a given symbol and user type, its option tiers; views bind
 * the lists and selections, and PlaceOrder reads SelectedSymbol and SelectedRiskGroupInc.
 */
using System.Collections.Generic;
using Torvavan.Common;
using Torvavan.Models.DBModels;
using Torvavan.TradeEngine.Model;

namespace Torvavan.ViewModel
{
    /// <summary>
    /// 品种和期权档位
    /// </summary>
    public class SymbolViewModel : ViewModelBase
    {
        private List<symbols> symbols;
        public List<symbols> Symbols
        {
            get { return symbols; }
            set { Set(ref symbols, value); }
        }

        private symbols selectedSymbol;
        public symbols SelectedSymbol
        {
            get { return selectedSymbol; }
            set { Set(ref selectedSymbol, value); }
        }

        private List<risk_group_inc> riskGroupIncs;
        public List<risk_group_inc> RiskGroupIncs
        {
            get { return riskGroupIncs; }
            set { Set(ref riskGroupIncs, value); }
        }

        private risk_group_inc selectedRiskGroupInc;
        /// <summary>
        /// PlaceOrder reads its riskGroupIncID, so a tier must be selected before an order is
        /// placed.
        /// </summary>
        public risk_group_inc SelectedRiskGroupInc
        {
            get { return selectedRiskGroupInc; }
            set { Set(ref selectedRiskGroupInc, value); }
        }

        /// <summary>
        /// 加载品种
        /// </summary>
        public void QuerySymbols()
        {
            // A failed call leaves Symbols null.
            Symbols = ServiceClient.CallData<List<symbols>>("symbols", new { });
        }

        /// <summary>
        /// 加载品种在该用户类型下的期权档位
        /// </summary>
        public void QueryRiskGroupInc(string symbolId, string userType)
        {
            RiskGroupIncs = GetRiskGroupInc(symbolId, userType);
        }

        /// <summary>
        /// Returns the tiers without storing them, so RiskGroupIncs and its bindings stay as they
        /// are.
        /// </summary>
        public List<risk_group_inc> GetRiskGroupInc(string symbolId, string userType)
        {
            // The anonymous object's property names, symbolId and userType, become the JSON keys
            // of the request.
            return ServiceClient.CallData<List<risk_group_inc>>("riskgroups", new { symbolId, userType });
        }
    }
}
