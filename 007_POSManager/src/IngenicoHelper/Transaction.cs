/*
 * Holds the result of one card-terminal operation, with Receipts kept as a single static list
 * shared by every Transaction.
 */
using System;
using System.Collections.Generic;

namespace IngenicoHelper
{
    public class Transaction
    {
        public string OperationResult;
        public string OperationID ;
        public long AmountAuthorized;
        public long AmountTips;
        public string DocumentNr;
        public string ErrorText;
        public string AuthCode;
        public string RRN;
        public string STAN;
        
        public string CardType;
        public bool IsVoided;

		public static List<String> Receipts = new List<String>();
		
        /// <summary>
        /// True only when OperationResult is exactly "OK" (case-sensitive) and AmountAuthorized is
        /// nonzero.
        /// </summary>
        public bool isAuthorized()
        {
            if (OperationResult != "OK" || AmountAuthorized == 0 )
                return false;
            else
                return true;
        }
    }


}
