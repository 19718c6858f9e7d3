/*
 * Gathers the program's shared enumerations as nested types of one class, so other code names them
 * through the class, as in CLCommonObjectTypes.OrderType. There is no behavior, state or call
 * order here; each enum only fixes which number stands for which name. Members of the enums marked
 * [Flags] each own a separate bit, so several can share one value and be tested with bitwise AND,
 * while the other enums are plain lists where a variable holds one member at a time. An enum value
 * is only its number, so renumbering an existing member changes the meaning of any number already
 * kept elsewhere.
 */
using System;

namespace GalviTro.CommonObjects
{
    /// <summary>
    /// Holds no fields or methods of its own; it only serves as the enclosing scope for the enums
    /// below, which are reached as CLCommonObjectTypes.&lt;EnumName&gt;.
    /// </summary>
    public class CLCommonObjectTypes
    {
        /// <summary>
        /// Bit set over a long, because its 46 single-bit members use bits 0 to 45 and would not
        /// fit an int. Any subset of article fields fits in one value, for example PLU |
        /// SellingPrice = 4 + 64 = 68. Undefined is 0, the empty set, so HasFlag(Undefined) returns
        /// true for every value; to test a field, check (value &amp; field) != 0.
        /// </summary>
        [Flags]
        public enum ArticleFieldEnum : long
        {
            Undefined                   = 0,
            Description                 = 1 << 0,
            DescriptionButtons          = 1 << 1,
            PLU                         = 1 << 2,
            ProductGroupName            = 1 << 3,
            StandardPackingUnitName     = 1 << 4,
            StorageUnitName             = 1 << 5,
            SellingPrice                = 1 << 6,
            Tax1                        = 1 << 7,
            Tax2                        = 1 << 8,
            Tax3                        = 1 << 9,
            BonusPoints                 = 1 << 10,
            Discount1                   = 1 << 11,
            Discount2                   = 1 << 12,
            InventoryActive             = 1 << 13,
            IsBorrowArticle             = 1 << 14,
            IsPledgeArticle             = 1 << 15,
            IsShownForCustomer          = 1 << 16,
            ItemNumber                  = 1 << 17,
            LoginCodeValue              = 1 << 18,
            OrdermanScanCode            = 1 << 19,
            PrintOnSingleTallySheet     = 1 << 20,
            PurchasePrice               = 1 << 21,
            ShowForArticleStockBooking  = 1 << 22,
            ShowForTakeOrder            = 1 << 23,
            SortIndex                   = 1 << 24,
            SortIndexAllArticles        = 1 << 25,
            Stock                       = 1 << 26,
            TallySheet1                 = 1 << 27,
            TallySheet1Count            = 1 << 28,
            TallySheet2                 = 1 << 29,
            /// <summary>
            /// 1 &lt;&lt; 30 = 1073741824 is the highest single bit that an int holds as a positive
            /// number, so the shift can still be done in int here.
            /// </summary>
            TallySheet2Count            = 1 << 30,
            /// <summary>
            /// From bit 31 on, the 1 is cast to long before shifting. As an int, 1 &lt;&lt; 31 is
            /// int.MinValue, which widens to a long with bits 31 to 63 all set. Also, 1 &lt;&lt; 32
            /// on an int masks the shift count to 0 and yields 1, which is the same value as
            /// Description.
            /// </summary>
            VendorName                  = ((long)1) << 31,
            WarningByStock              = ((long)1) << 32,
            IsStockWarning              = ((long)1) << 33,
            ArticleNumber               = ((long)1) << 34,
            Recipe                      = ((long)1) << 35,
            PrintRecipeOnTallySheet     = ((long)1) << 36,
            CanUseTaxToGo               = ((long)1) << 37,
            FIBUAccount                 = ((long)1) << 38,
            ArticlePLUDWithQuantity     = ((long)1) << 39,
            ArticlePLUQuantityPos       = ((long)1) << 40,
            ArticlePLUQuantityLength    = ((long)1) << 41,
            ArticleQuantityFactor       = ((long)1) << 42,
            Tax1GermanTaxID             = ((long)1) << 43,
            Tax2GermanTaxID             = ((long)1) << 44,
            /// <summary>
            /// Bit 45 is the highest bit in use, so the next field would take ((long)1) &lt;&lt;
            /// 46. Bit 63 would make the long value negative.
            /// </summary>
            Tax3GermanTaxID             = ((long)1) << 45,
        }

        /// <summary>
        /// Has no member with the value 0, yet a field of this type that is never assigned holds 0.
        /// That 0 has no name here, and ToString returns "0". The same holds for every enum below
        /// that starts at 1.
        /// </summary>
        public enum ArticleInputFormatEnum
        {
            ProductGroups   = 1,
            PLU             = 2,
        }

        /// <summary>
        /// Undefined is 0, so a caller field that is never assigned reads as Undefined instead of
        /// as one of the named dialogs.
        /// </summary>
        public enum ArticleSelectDialogCallerEnum
        {
            Undefined                                   = 0,
            SelectStatisticDialog_InventoryMovement     = 1,
            SelectStatisticDialog_ArticleMasterData     = 2,
            SideOrderGroupDialog                        = 3,
            ArticleDialogPartList                       = 4,
        }

        /// <summary>
        /// Flags in which DeleteOK is the empty set: a value with no reason bits means nothing
        /// blocks deletion. Both reasons together give 1 | 2 = 3. Because DeleteOK is 0,
        /// HasFlag(DeleteOK) is true for every value, so test the reasons with (value &amp;
        /// ContainedInPartList) != 0, or compare the whole value with DeleteOK.
        /// </summary>
        [Flags]
        public enum ArticleUndeletableReasonEnum
        {
            DeleteOK            = 0,
            ContainedInOpenOrder= 1,
            ContainedInPartList = 2,
        }

        /// <summary>
        /// Written in hex but these are plain values 0 and 1, not bits; a field that is never
        /// assigned reads as ArticleSortAphabetical.
        /// </summary>
        public enum BistroArticleSortEnum
        {
            ArticleSortAphabetical  = 0x00000000,
            ArticleSortManually     = 0x00000001,
        }    

        /// <summary>
        /// Its three values match ClientActionTypeEnum divided by two: 0 Maintenance, 1 Pause, 2
        /// Demo.
        /// </summary>
        public enum ClientActionReportType
        {
            Maintenance     = 0,
            Pause           = 1,
            DemoMode        = 2,
        }

        /// <summary>
        /// On/off pairs laid out so that each even value is an On and the next odd value is its
        /// Off. Dividing by two gives the ClientActionReportType with the same name, and the
        /// remainder gives the direction; for example PauseOff = 3 gives 3 / 2 = 1 (Pause) and 3 %
        /// 2 = 1 (off).
        /// </summary>
        public enum ClientActionTypeEnum
        {
            MaintenanceOn   = 0,
            MaintenanceOff  = 1,
            PauseOn         = 2,
            PauseOff        = 3,
            DemoOn          = 4,
            DemoOff         = 5,
        }

        /// <summary>
        /// Sequential message codes, not bits, so a value carries one message. Undefined = 0 is
        /// what an unassigned field holds.
        /// </summary>
        public enum ClientUpdateMessageEnum
        {
            Undefined           = 0,
            MachineNotFound     = 1,
            UpdateFilesNotFound = 2,
            ClientNotReady      = 3,
            CopyingFiles        = 4,
            CopyingFilesFinished= 5,
            Timeout             = 6,
        }

        /// <summary>
        /// Flags in which Status is 0, the empty set, so every value, even 0, counts as including
        /// Status, and HasFlag(Status) is always true. The other rights are bits 0 and 1;
        /// Status_Amounts | PointsHistory = 3 grants both.
        /// </summary>
        [Flags]
        public enum CustomerCenterRightsEnum
        {
            Status               = 0,
            Status_Amounts       = 1,
            PointsHistory        = (1 << 1 ),
        }

        /// <summary>
        /// Unlike ArticleFieldEnum, this is a plain sequence 0 to 39 and not a bit set, so one
        /// value names exactly one customer field. A group of fields cannot be packed into a single
        /// value of this type.
        /// </summary>
        public enum CustomerFieldEnum
        {
            Undefined                   =  0,
            Nick                        =  1,
            LoginCodeSold               =  2,
            AccountDisabled             =  3,
            CurrentCredit               =  4,
            CreditLimit                 =  5,
            BonusPCUsingTotal           =  6,
            BonusAdditionalTotal        =  7,
            BonusPointsTotal            =  8,
            Comment                     =  9,
            CreateDate                  = 10,
            CustomerSince               = 11,
            CustomerTo                  = 12,
            LastLogin                   = 13,
            Password                    = 14,
            PasswordChange              = 15,
            SoldDate                    = 16,
            TariffName                  = 17,
            ValidDaysAfterFirstLogin    = 18,
            ChangeMemberDataAllowed     = 19,
            Clan                        = 20,
            City                        = 21,
            Country                     = 22,
            Email                       = 23,
            Fax                         = 24,
            Mobile                      = 25,
            Street                      = 26,
            Telephone                   = 27,
            WebAdress                   = 28,
            ZIP                         = 29,
            Birthday                    = 30,
            FirstName                   = 31,
            LastName                    = 32,
            Title                       = 33,
            AuthenticatedMobileNumber   = 34,
            CustomerNumber              = 35,
            AlwaysForceCustomerTariff   = 36,
            AllowClientStartWithoutChipCard = 37,
            ChipCardID                  = 38,
            ProfessionalPrintBillingTariffID = 39,
        }

        /// <summary>
        /// Sequential column identifiers 0 to 13; ordering by these numbers follows the listed
        /// order, not any order of display.
        /// </summary>
        public enum CustomerSearchColumnEnum
        {
            Undefined    = 0,
            Nick         = 1,
            Name         = 2,
            Street       = 3,
            City         = 4,
            Phone        = 5,
            EMail        = 6,
            CardNo       = 7,
            Birthday     = 8,
            LastLogin    = 9,
            Credit       = 10,
            LoggedIn     = 11,
            LoginCodeSold= 12,
            TariffName   = 13,
        }

        public enum CustomerSearchTypeEnum
        {
            Undefined       = 0,
            Member          = 1,
            LoginCodes      = 2,
        }

        /// <summary>
        /// Its zero member is spelled UnDefined, with a capital D, unlike the Undefined of the
        /// other enums here.
        /// </summary>
        public  enum CustomerType
        {
            UnDefined           = 0,
            MachineCustomer     = 1,
            LoginCustomer       = 2,
            MemberCustomer      = 3,
            HumanCustomer       = 4,
            WalkInCustomer      = 5,
        }

        public enum DeleteLoginCodeActionTypeEnum
        {
            Undefined   = 0,
            ByCredit    = 1,
            ByDate      = 2,
        }

        /// <summary>
        /// Values run consecutively from 4; 1 to 3 have no name. Most states come as ascending
        /// triples of Send, Confirmed, then the reached state, such as 4, 5, 6 for locking, and
        /// IS_Demo = 0x16 stands alone. Without [Flags], OR-ing two states yields another state,
        /// not a pair: IS_Locked (6) | IS_Unlocked (9) = 15 = IS_Maintenance.
        /// </summary>
        public enum InternalMachineState
        {
            IS_Undefined                       = 0,
            IS_LockSend                        = 0x00000004,
            IS_LockConfirmed                   = 0x00000005,
            IS_Locked                          = 0x00000006,
            IS_UnlockSend                      = 0x00000007,
            IS_UnlockConfirmed                 = 0x00000008,
            IS_Unlocked                        = 0x00000009,
            IS_PauseSend                       = 0x0000000A,
            IS_PauseConfirmed                  = 0x0000000B,
            IS_Pause                           = 0x0000000C,
            IS_MaintenanceSend                 = 0x0000000D,
            IS_MaintenanceConfirmed            = 0x0000000E,
            IS_Maintenance                     = 0x0000000F,
            IS_ReservedSend                    = 0x00000010,
            IS_ReservedConfirmed               = 0x00000011,
            IS_Reserved                        = 0x00000012,
            IS_LockedNotAccountedSend          = 0x00000013,             
            IS_LockedNotAccountedConfirmed     = 0x00000014,
            IS_LockedNotAccounted              = 0x00000015,
            IS_Demo                            = 0x00000016,             

        }

        public enum LoginCodeSelectDialogCallerEnum
        {
            Undefined                    = 0,
            SelectStatisticDialogNormalCodes = 1,
            SelectStatisticDialogBonusCodes  = 2,
        }

        /// <summary>
        /// Not marked [Flags], yet All = 3 equals Normal | Bonus (1 | 2), so a bitwise test such as
        /// (value &amp; Bonus) != 0 is true for both Bonus and All.
        /// </summary>
        public enum LoginCodeTypeEnum
        {
            None    = 0,
            Normal  = 1,
            Bonus   = 2,
            All     = 3,
        }
        
        /// <summary>
        /// Numbered 1 to 4 and not aligned with InternalMachineState: Locked is 1 here but
        /// IS_Locked is 6, so values cannot be cast from one enum to the other.
        /// </summary>
        public enum MachineLockScreenState
        {
            Locked      = 1,
            Unlocked    = 2,
            Pause       = 3,
            Reserved    = 4,
        }

        /// <summary>
        /// Five independent icon bits; all of them set gives 31, and ToString of a combination
        /// lists the names, for example 3 prints "Cash, Order".
        /// </summary>
        [Flags]
        public enum MachineShowStateIcons
        {
            Undefined   = 0,
            Cash        = (1 << 0),
            Order       = (1 << 1),
            Message     = (1 << 2),
            WebBlock    = (1 << 3),
            Prints      = (1 << 4),
        }

        /// <summary>
        /// Eleven independent bits, 0 to 10, so all of them set gives 2047. Connected |
        /// CustomerLoggedIn = 1 + 4 = 5. PhoneHookOff and PhoneHookOn are separate bits, so a value
        /// may hold both, either one, or neither.
        /// </summary>
        [Flags]
        public enum MachineStateGeneral
        {
            Undefined               = 0,
            Connected               = (1 << 0),
            Calculate               = (1 << 1),
            CustomerLoggedIn        = (1 << 2),
            isReserved              = (1 << 3),
            isPaused                = (1 << 4),
            PhoneHookOff            = (1 << 5),
            PhoneHookOn             = (1 << 6),
            PhoneSpeaking           = (1 << 7),
            Blocked                 = (1 << 8),
            DemoMode                = (1 << 9),
            PendingPrints           = (1 << 10),
        }

        /// <summary>
        /// Its values 1, 2 and 4 are powers of two, but without [Flags] a combination such as 3
        /// prints as "3" instead of listing names. No member is 0.
        /// </summary>
        public enum MachineStateMode
        {
            Normal          = 1,
            Maintenance     = 2,
            Demo            = 4,
        }

        /// <summary>
        /// Numbered differently from ReceiptObjectType, so an integer cast changes meaning. For
        /// example, Telephone = 4 cast to ReceiptObjectType reads as System, and AdditionalMachine
        /// = 3 reads as PaymentTerminal.
        /// </summary>
        public enum MachineType
        {
            Undefined           = 0,
            PCMachine           = 1,
            WLANMachine         = 2,
            AdditionalMachine   = 3,
            Telephone           = 4,
            BistroTable         = 5,
            FreePlace           = 6,
            CopyShopMachine     = 7,
        }

        public enum MemberDialogTabEnum
        {
            Undefined               = 0,
            MemberData              = 1,
            Account                 = 2,
            Bonus                   = 3,
            LoyaltyPoints           = 4,
            Membership              = 5,
            Groups                  = 6,
            NetDrive                = 7,
            Misc                    = 8,
            Journal                 = 9,
            ExtendedCustomerData    = 10,
        }

        /// <summary>
        /// Starts at 1, so 0 is not a valid order type; the values are single states, not bits.
        /// </summary>
        public enum OrderType
        {
            Ordered     = 1,
            Payed       = 2,
            Storno      = 3,
            PartStorno  = 4,
            Unconfirmed = 5,
            Confirmed   = 6,
        }

        public enum PaymentTerminalPaymentForEnum
        {
            Undefined       = 0,
            UnlockPC        = 1,
            MemberCredit    = 2,
            LoginCode       = 3,
            ExtendClient    = 4
        }

        /// <summary>
        /// Two payment bits; Cash | Cards = 3 accepts both, and Undefined = 0 means none.
        /// </summary>
        [Flags]
        public enum PaymentTerminalPaymentTypesEnum
        {
            Undefined   = 0,
            Cash        = 1,
            Cards       = 2,
        }

        /// <summary>
        /// Seven one-bit actions written in decimal; for example, UnlockPC | PrintLoginCode = 1 +
        /// 16 = 17, and all seven together give 127.
        /// </summary>
        [Flags]
        public enum PaymentTerminalUserActionsEnum
        {
            Undefined               = 0,
            UnlockPC                = 1,
            IncreaseMemberCredit    = 2,
            CreateMemberAccount     = 4,
            IncreaseChipCardCredit  = 8,
            PrintLoginCode          = 16,
            SellPrepaidCard         = 32,
            SellCallingCard         = 64,
        }

        /// <summary>
        /// Uses the same names as WebSiteCalculationType but different numbers: here PayPerHour is
        /// 1 and PayOnce is 3, while there PayOnce is 1 and PayPerHour is 2. Converting between the
        /// two must go by name, not by integer cast.
        /// </summary>
        public enum ProgramUsagePaymentTypeEnum
        {
            Undefined       = 0,
            PayPerHour      = 1,
            PayPerExecution = 2,
            PayOnce         = 3,
        }

        /// <summary>
        /// Values 0 to 4 carry the same names and numbers as ReceiptPaymentSource, so a cast keeps
        /// its meaning in that range only. Values 5 to 9 have no counterpart there.
        /// </summary>
        public enum ReceiptObjectType
        {
            Undefined       = 0,
            ManagementServer= 1,
            Client          = 2,
            PaymentTerminal = 3,
            System          = 4,
            AdditionalMachine = 5,
            BistroTable     = 6,
            Telephone       = 7,
            FreePlace       = 8,
            CopyShopMachine = 9,
      }

        public enum ReceiptPaymentDeviceType
        {
            Undefined       = 0,
            BillAcceptor    = 1,
            CoinAcceptor    = 2,
            CashSale        = 3,
            AdjustingEntry  = 4,
            PaymentTerminal = 5,
        }

        public enum ReceiptPaymentSource
        {
            Undefined       = 0,
            ManagementServer= 1,
            Client          = 2,
            PaymentTerminal = 3,
            System          = 4,
        }

        /// <summary>
        /// The value 6 has no member, so (ReceiptPaymentType)6 compiles but prints as "6", and
        /// Enum.IsDefined returns false for it.
        /// </summary>
        public enum ReceiptPaymentType
        {
            Undefined               = 0,
            Bar                     = 1,
            ECCard                  = 2,
            CreditCard              = 3,
            PaymentDevice           = 4,
            Cheque                  = 5,
            FromLoginCodeCredit     = 7,
            Prepaid                 = 8,
            CreditTransfer          = 9,
        }

        public enum SalesDescription
        {
            StartCreditPayment      = 1,
            CashSalePayment         = 2,
            LoadMemberAccount       = 3,
            PayOutMemberAccount     = 4,
            PayOutStartCreditPayment = 5,
        }

        /// <summary>
        /// Written in hex but consecutive, 0 to 10, not bits. OR-ing results gives nonsense; for
        /// example, OK (8) | Incomplete (9) = 9, which is Incomplete.
        /// </summary>
        public enum SaveCallingCardResultEnum
        {
            None                        = 0x000,
            CommonError                 = 0x001,
            WebServerError              = 0x002,
            ErrorRequestingTransactionID= 0x003,
            Timeout                     = 0x004,
            ResultlessWaiting           = 0x005,
            NotEnoughPoints             = 0x006,
            ErrorEndTransaction         = 0x007,
            OK                          = 0x008,
            Incomplete                  = 0x009,
            Confirmed                   = 0x00A,
        }

        /// <summary>
        /// Sequential progress steps 0 to 13; a status field that is never assigned reads as
        /// DeSerializingObject, the first step.
        /// </summary>
        public enum SaveCallingCardStatusEnum
        {
            DeSerializingObject         = 0,
            RequestingTransID           = 1,
            TransIDReceived             = 2,
            RequestingSellCard          = 3,
            CallingCardReceived         = 4,
            WaitingForCallingCard       = 5,
            SellCardResponseReceived    = 6,
            EndTransactionOK            = 7,
            EndTransactionFailed        = 8,
            EndTransactionFailedTimeout = 9,
            Finished                    = 10,
            SellDumbCardResponseReceived= 11,
            SendWFCommand               = 12,
            ICPError                    = 13,
        }

        /// <summary>
        /// Numbers rise with the level, so levels can be compared with &lt; and &gt;; for example,
        /// level3 &gt; level1 because 3 &gt; 1.
        /// </summary>
        public enum SecurityLevel
        {
            level0 = 0,
            level1 = 1,
            level2 = 2,
            level3 = 3,
            level4 = 4,
        }

        public enum ServiceLanguageEnum
        {
            Undefined       = 0,
            German          = 1,
            English         = 2,
            Portuguese      = 3,
        }

        public enum ShutdownManagerActionEnum
        {
            Undefined   = 0,
            Logoff      = 1,
            Restart     = 2,
            Shutdown    = 3,
            WakeOn      = 4,
            Suspend     = 5,
            Hibernate   = 6,
        }

        public enum SortEnum
        {
            Ascending   = 0,
            Descending  = 1,
        }

        public enum SourceOfIncomeReportType
        {
            AllMachines             = 0,
            AllClients              = 1,
            SingleClient            = 2,
            AllServers              = 3,
            SingleServer            = 4,
            AllPaymentTerminals     = 5,
            SinglePaymentTerminal   = 6,
        }

        /// <summary>
        /// Runs 1 to 24, then jumps to 998, 999 and 1000. Integers in between are not named and
        /// fail Enum.IsDefined, and with no 0 member an unassigned field holds an unnamed value.
        /// </summary>
        public enum StandardProductGroupEnum
        {
            PCUsage         = 1,
            LoginCodes      = 2,
            MemberAccountCredit = 3,
            StartCredit     = 4,
            Callshop        = 5,
            CallingCard     = 6,
            ProgramUsage    = 7,
            WebsiteUsage    = 8,
            AdjustingEntry  = 9,
            PayInPayOut     = 10,
            Bonus           = 11,
            Print           = 12,
            NetworkTraffic  = 13,
            MachineUsage    = 14,
            WLANUsage       = 15,
            Softphone       = 16,
            SMSMMS          = 17,
            Fax             = 18,
            CopyShop_Print  = 19,
            CopyShop_Copy   = 20,
            CopyShop_Scan   = 21,
            MemberAccountCredit_New = 22,
            StartCredit_New   =23,
            LoginCodes_New =24,
            PLU             = 998,
            ALL             = 999,
            FREE            = 1000,
        }

        public enum StatisticBonusTypeEnum
        {
            Undefined       = 0,
            LoyaltyPoints   = 1,
            BonusAmounts    = 2,
        }

        /// <summary>
        /// All = 3 equals CallShop | SoftPhone numerically, although the type is not marked
        /// [Flags].
        /// </summary>
        public enum StatisticCallShopTypeEnum
        {
            Undefined   = 0,
            CallShop    = 1,
            SoftPhone   = 2,
            All         = 3,            
        }

        public enum StatisticCancellationReportType
        {
            Undefined   = 0,
            Articles    = 1,
            Accounting  = 2,
            Receipts    = 3,
        }

        public enum StatisticCashPayInOutTypeEnum
        {
            Undefined   = 0,
            All         = 1,
            InOnly      = 2,
            OutOnly     = 3,
        }

        public enum StatisticClientUsageReportTypeEnum
        {
            Undefined                   = 0,
            ByMachines                  = 1,
            ByClientGroups              = 2,
            WLANMachines                = 3,
            ByTariffs                   = 4,
            AuthenticatedPhoneNumbers   = 5,
        }

        public enum StatisticCustomerProtocolTypeEnum
        {
            Undefined   = 0,
            Member      = 1,
            LoginCode   = 2,
        }

        /// <summary>
        /// All is 99, not the bitwise OR of the other values, and those values are sequential, so
        /// All can only be tested by equality.
        /// </summary>
        public enum StatisticEvaluationTypeEnum
        {
            Undefined           = 0,
            PCs                 = 1,
            AdditionalMachines  = 2,
            Tables              = 3,
            Cabins              = 4,
            DirectSale          = 5,
            Server              = 6,
            All                 = 99,
        }        

        public enum StatisticInventoryMovementArticleTypeEnum
        {
            Undefined       = 0,
            AllArticles     = 1,
            SingleArticle   = 2,
        }        

        public enum StatisticInventoryMovementReportTypeEnum
        {
            Undefined   = 0,
            Simple      = 1,
            Extended    = 2,
        }

        public enum StatisticInventoryMovementTypeEnum
        {
            Undefined       = 0,
            AllMovement     = 1,
            OnlyIn          = 2,
            OnlyOut         = 3,
        }

        public enum StatisticInventoryReportTypeEnum
        {
            Undefined   = 0,
            AllArticles = 1,
            LowStock    = 2,
            ProductGroup= 3,
        }    

        public enum StatisticInventoryValueTypeEnum
        {
            Undefined       = 0,
            SellingPrice    = 1,
            PurchasePrice   = 2,
        }

        public enum StatisticLoginCodeCreditRestrictionsEnum
        {
            Undefined   = 0,
            All         = 1,
            OnlySold    = 2,
            OnlyUnSold  = 3,
        }

        public enum StatisticMVMTypeEnum
        {
            Undefined               = 0,
            ByRevenueComplete       = 1,
            ByRevenueUsage          = 2,
            ByRevenueAdditional     = 3,
            ByTime                  = 4,
        }

        public enum StatisticMemberBonusSelect
        {
            Chronologic     = 1,
            ByGroup         = 2,
            Member          = 3,
            User            = 4,
            TimePhase       = 5,
        }

        /// <summary>
        /// The first member is 0, so an unassigned selection reads as MemberOnly; Both is 2, a
        /// value of its own and not a combination of 0 and 1.
        /// </summary>
        public enum StatisticMemberCreditOverviewSelection
        {
            MemberOnly      = 0,
            LoginCodeOnly   = 1,
            Both            = 2,
        }

        public enum StatisticMemberListTypeEnum
        {
            Undefined = 0,
            MemberList = 1,
            BirthdayList = 2,
            MVM = 3,
        }        

        public enum StatisticMemberPayInOutTypeEnum
        {
            Undefined = 0,
            Chronologic = 1,
            SingleMember = 2,
            SortedByMember = 3,
        }

        public enum StatisticPayInOutReportType
        {
            Undefined   = 0,
            ByReason    = 1,
            Chronologic = 2,
        }
        
        public enum StatisticPayedFromEnum
        {
            Undefined               = 0,
            FromAccount             = 1,
            FromBonus               = 2,
            Directly                = 3,
            FromAccountAndDirectly  = 4,
        }

        /// <summary>
        /// As with the credit overview selection, 0 is a real choice (CoinAcceptorOnly), and Both =
        /// 2 is a separate value, not a bit union.
        /// </summary>
        public enum StatisticPaymentDevicesSelectionEnum
        {
            CoinAcceptorOnly    = 0,
            BillAcceptorOnly    = 1,
            Both                = 2,
        }

        public enum StatisticPaymentDevicesTypeEnum
        {
            TimePhase       = 0,
            ClientDetail    = 1,
            CoinOverview    = 2,
            PTDetail        = 3,
            PTCoinOverview  = 4,
        }        

        public enum StatisticPeriod
        {
            Shift               = 1,
            CashAccount         = 2,
            AnyPeriod           = 3,
        }

        public enum StatisticPriceListPriceTypeEnum
        {
            Undefined       = 0,
            WithTax         = 1,
            WithoutTax      = 2,
        }

        public enum StatisticPriceListTypeEnum
        {
            Undefined       = 0,
            AllArticles     = 1,
            ProductGroup    = 2,
        }    

        /// <summary>
        /// Both = 3 equals SMS | MMS, and None = 0, so these values also behave as two bits even
        /// without [Flags].
        /// </summary>
        public enum StatisticSMSMMSTypeEnum
        {
            None    = 0,
            SMS     = 1,
            MMS     = 2,
            Both    = 3,
        }

        public enum StatisticSalesProductGroup
        {
            Simple                = 1,
            Extended              = 2,
            WithItemisation       = 3,
            SingleProductGroup    = 4,
            Unset                 = 5,
        }

        public enum StatisticSalesTimeTypeEnum
        {
            Undefined = 0,
            Daily = 1,
            Shift = 2,
            CashBalance = 3,
        }    

        public enum StatisticSalesTypeEnum
        {
            Undefined = 0,
            All = 1,
            Users = 2,
            Servers = 3,
            Members = 4,
        }

        /// <summary>
        /// Same layout as the SMS/MMS type: None = 0, two single choices, and Both = 3 as their
        /// bitwise union.
        /// </summary>
        public enum StatisticUserCustomerTypeEnum
        {
            None        = 0,
            Users       = 1,
            Customers   = 2,
            Both        = 3,
        }

        public enum TSETransactionProcessTypeEnum
        {
            Undefined           = 0,
            Beleg               = 1,
            Bestellung          = 2,
            SonstigerVorgang    = 3,
        }

        public enum TSE_ErrorSourceEnum
        {
            Undefined           = 0,
            SelfTest            = 1,
            SetTime             = 2,
            StartTransaction    = 3,
            FinishTransaction   = 4,
        }

        /// <summary>
        /// Only 0, 1, 3 and 5 are named; 2 and 4 are gaps that print as numbers and fail
        /// Enum.IsDefined.
        /// </summary>
        public enum TariffType
        {
            TariffHourNotDefined = 0,
            TariffHour = 1,
            TariffIndividual = 3,
            TariffFlat = 5,
        }        

        /// <summary>
        /// Indeterminate is 0, so an unassigned field is neither False nor True. Note that False is
        /// 1, so the values cannot be converted to bool by casting.
        /// </summary>
        public enum TriStateEnum
        {
            Indeterminate    = 0,
            False            = 1,
            True             = 2,
        }    

        public enum UserAuthenticationForReasonEnum
        {
            Undefined                   = 0,
            CashBalanceDialog           = 1,
            PerformCashBalance          = 2,
            OpenCashDrawer              = 3,
            ReceiptSigningActivationDialog = 4,
        }

        public enum WebSiteCalculationType
        {
            PayOnce          = 1,
            PayPerHour       = 2,
            PayPerExecution  = 3,
        }        

        /// <summary>
        /// Seven day bits, Monday at bit 0. The weekend SA | SU is 32 + 64 = 96. With [Flags],
        /// ToString of 127 prints "ALL" because that value matches a member exactly, while 3 prints
        /// "MO, TU".
        /// </summary>
        [Flags]
        public enum WeekEnum
        {
            None    = 0,
            MO      = (1 << 0),
            TU      = (1 << 1),
            WE      = (1 << 2),
            TH      = (1 << 3),
            FR      = (1 << 4),
            SA      = (1 << 5),
            SU      = (1 << 6),
            ALL     = 127, // ==> = (MO | TU | WE | TH | FR | SA | SU),
        }
    }
}
