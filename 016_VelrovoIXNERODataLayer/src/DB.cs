namespace Velrovo.IXNERO.DataLayer
{
   /// <summary>
   /// Table names and flag values the data classes share.
   /// </summary>
   public static class DB
   {
      public static class TableName
      {
         public const string ACCOUNT = "ACCOUNT";
         public const string ACCOUNT_TYPE = "ACCOUNT_TYPE";
      }

      public enum YesNo
      {
         No = 0,
         Yes = 1
      }
   }
}
