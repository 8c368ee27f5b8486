/*
 * Drives a page that shows one order's progress as five stacked steps: ordered, received,
 * confirmed or cancelled, preparing/on the way/ready, and finished. The constructor formats the
 * delivery address and passes either the given status record or one built from the order into
 * UpdateStatus. UpdateStatus drops repeated unchanged updates, hides steps 3–5, then calls the
 * SetStepNDetails methods that match the status code. Those methods use the status and the time
 * elapsed since the order's OptimizedCreatedDate. The fields lastData and LastDataDateTime carry
 * the last accepted update between calls, and Step3Icon also reads lastData. The commands close
 * the page, open a contact page, or dial a phone number picked by merchant name.
 */
using BelvoLix.Infrastructure;
using BelvoLix.MaterialDesign;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelvoLix.ViewModels
{
    public class OrderStatusPageViewModel : BaseViewModel
    {

        /// <summary>
        /// The order this page describes; every step reads its dates, delivery flag and payment
        /// kind from it.
        /// </summary>
        private BelvoLix.Infrastructure.PushOrderModel Order;
        /// <summary>
        /// Last status record accepted by UpdateStatus. It stays null until the first update and is
        /// read both for throttling and for the cancelled look of step 3.
        /// </summary>
        private AppDataFactory.StatusData lastData;
        /// <summary>
        /// Time of the last accepted update. It starts at MinValue, so a first update is never
        /// throttled.
        /// </summary>
        private DateTime LastDataDateTime = DateTime.MinValue;

        private bool _isDelivery;
        public bool IsDelivery
        {
            get => _isDelivery;
            set
            {
                _isDelivery = value;
                OnPropertyChanged();
            }
        }

        private string _deliveryAddress;
        public string DeliveryAddress
        {
            get => _deliveryAddress;
            set
            {
                _deliveryAddress = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Animation name for the page; "indelivery" loops while the order is under way, "success"
        /// plays otherwise. UpdateStatus switches between the two.
        /// </summary>
        private string _animation = "success";
        public string Animation
        {
            get => _animation;
            set
            {
                _animation = value;
                OnPropertyChanged();
            }
        }

        private bool _animationLoop;
        public bool AnimationLoop
        {
            get => _animationLoop;
            set
            {
                _animationLoop = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// The lastData parameter hides the field of the same name. The field is still null here,
        /// so the UpdateStatus call below always goes through.
        /// </summary>
        public OrderStatusPageViewModel(BelvoLix.Infrastructure.PushOrderModel order, string orderId, AppDataFactory.StatusData lastData = null) : base()
        {
            Order = order;
            OrderId = orderId;
            IsDelivery = order.IsDelivery;

            OpenContactCommand = new Command(OnOpenContactCommand);
            MakeCallCommand = new Command(OnMakeCallCommand);
            CloseCommand = new Command(OnCloseCommand);

            // Empty stairs, floor or door parts become "-" placeholders so the next line can strip
            // them. For example, street "Main", number "5", no stairs, floor "2", no door, "1010
            // Town" gives "Main 5/-/2/-, 1010 Town", which becomes "Main 5/2, 1010 Town".
            DeliveryAddress = $"{order.Street} {order.StreetNumber}/{(string.IsNullOrWhiteSpace(order.Stairs) ? "-" : order.Stairs)}/{(string.IsNullOrWhiteSpace(order.Floor) ? "-" : order.Floor)}/{(string.IsNullOrWhiteSpace(order.Door) ? "-" : order.Door)}, {order.PostalCode} {order.City}";
            DeliveryAddress = DeliveryAddress.Replace("/-","");


            // Step 1 depends only on the order, so it is filled before any status is known.
            SetStep1Details();

            AppDataFactory.StatusData data = lastData;

            // With no earlier status, a status record is built from the order with status 0, so
            // the page opens with only steps 1 and 2 showing and step 2 waiting.
            if (lastData == null)
            {

                data = new AppDataFactory.StatusData();
                data.ConfirmationMessage = "";
                data.ConfirmationValue = 0;
                data.CreationDate = order.CreatedDate;
                data.Id = order.Id;
                data.Status = 0;
                data.TransferDate = DateTime.MinValue;

            }

            UpdateStatus(data);



        }

        #region Commands

        public Command CloseCommand { get; set; }
        public Command MakeCallCommand { get; set; }
        public Command OpenContactCommand { get; set; }


        /// <summary>
        /// Closes the modal page. Any navigation exception is swallowed, because an exception
        /// escaping an async void method would otherwise reach the UI thread unobserved.
        /// </summary>
        public async void OnCloseCommand()
        {

            try
            {
                await Shell.Current.Navigation.PopModalAsync(true);
            }
            catch { }

        }

        /// <summary>
        /// Dials the restaurant. Three merchant-name groups first show a branch picker and dial the
        /// number mapped to the chosen entry. Each of those branches returns even if the sheet is
        /// cancelled, so only other merchants fall through to the company phone from
        /// AppDataFactory.
        /// </summary>
        public async void OnMakeCallCommand()
        {

            if (GlobalSettings.MERCHANT_NAME == "Valdavel")
            {
                var filialen = new System.Collections.Generic.List<string> { "Favoriten - 10. Bezirk", "Aspern - 22. Bezirk" };

                var op = await Shell.Current.DisplayActionSheet("Filiale wählen", "Abbrechen", null, filialen.ToArray());

                var nr = "";

                // DisplayActionSheet returns the cancel label or null when nothing is picked.
                // Neither matches a branch name, so nr stays empty and nothing is dialed.
                if (op != null && !string.IsNullOrWhiteSpace(op))
                {

                    if (op == filialen[0])
                    {
                        nr = "0043100000001";
                    }
                    else if (op == filialen[1])
                    {
                        nr = "0043100000002";
                    }

                    if (!string.IsNullOrWhiteSpace(nr))
                    {
                        try
                        {
                            // Dialer failures are swallowed, so the command fails silently.
                            PhoneDialer.Open(nr);
                        }
                        catch { }
                    }
                }

                return;
            }

            if (GlobalSettings.MERCHANT_NAME == "Gardaren" ||  GlobalSettings.MERCHANT_NAME == "Gardaren Keep Up" || GlobalSettings.MERCHANT_NAME == "Gardaren Keep Up 16" || GlobalSettings.MERCHANT_NAME == "Gardaren Keep Up 6")
            {
                var filialen = new System.Collections.Generic.List<string> { "Mariahilf", "Ottakring" };

                var op = await Shell.Current.DisplayActionSheet("Filiale wählen", "Abbrechen", null, filialen.ToArray());

                var nr = "";

                if (op != null && !string.IsNullOrWhiteSpace(op))
                {

                    if (op == filialen[0])
                    {
                        nr = "0043100000003";
                    }
                    else if (op == filialen[1])
                    {
                        nr = "0043100000004";
                    }

                    if (!string.IsNullOrWhiteSpace(nr))
                    {
                        try
                        {
                            PhoneDialer.Open(nr);
                        }
                        catch { }
                    }
                }
                return;
            }

            // Unlike the two branches above, this one tests each name with its own if. Because the
            // names are distinct, the result is the same as an else-if chain.
            if (GlobalSettings.MERCHANT_NAME == "Grill & Pasta" || GlobalSettings.MERCHANT_NAME == "Grill and Pasta")
            {
                var filialen = new System.Collections.Generic.List<string> { "Filiale Linz", "Filiale Sattledt", "Filiale Haid" };

                var op = await Shell.Current.DisplayActionSheet("Filiale wählen", "Abbrechen", null, filialen.ToArray());

                var nr = "";

                if (op != null && !string.IsNullOrWhiteSpace(op))
                {

                    if (op == filialen[0])
                    {
                        nr = "0043100000005";
                    }
                    if (op == filialen[1])
                    {
                        nr = "0043100000006";
                    }
                    if (op == filialen[2])
                    {
                        nr = "0043100000007";
                    }

                    if (!string.IsNullOrWhiteSpace(nr))
                    {
                        try
                        {
                            PhoneDialer.Open(nr);
                        }
                        catch { }
                    }
                }
                return;
            }


            try
            {
                // The null-conditional chain passes null to the dialer when the configuration is
                // missing, and any exception from the dialer is swallowed below.
                PhoneDialer.Open(AppDataFactory.Current?.configuration?.company?.phone);
            }
            catch { }
        }

        public async void OnOpenContactCommand()
        {

            // Haptic feedback can throw on devices without support, so the exception is ignored
            // and the contact page still opens.
            try
            {
                HapticFeedback.Perform(HapticFeedbackType.LongPress);
            }
            catch { }

            await Shell.Current.Navigation.PushModalAsync(new Views.ContactPage(), true);
        }

        #endregion


        public string OrderId { get; set; }

        #region Steps


        private bool _step1Success;
        /// <summary>
        /// Each step has the same set of bindable properties: Success, Processing, Visible,
        /// NextStepVisible, Title, SubTitle and Date, plus a computed Icon and IconColor.
        /// </summary>
        public bool Step1Success
        {
            get => _step1Success;
            set
            {
                _step1Success = value;
                OnPropertyChanged();
                // Step1Icon and Step1IconColor are computed from Step1Success, so the setter also
                // raises their change notices to keep the bound views current.
                OnPropertyChanged(nameof(Step1Icon));
                OnPropertyChanged(nameof(Step1IconColor));
            }
        }

        private bool _step1Processing;
        public bool Step1Processing
        {
            get => _step1Processing;
            set
            {
                _step1Processing = value;
                OnPropertyChanged();
            }
        }
        private bool _step1Visible;
        public bool Step1Visible
        {
            get => _step1Visible;
            set
            {
                _step1Visible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// NextStepVisible is set per step to show or hide that step's link to the step below it.
        /// </summary>
        private bool _step1NextStepVisible;
        public bool Step1NextStepVisible
        {
            get => _step1NextStepVisible;
            set
            {
                _step1NextStepVisible = value;
                OnPropertyChanged();
            }
        }

        private string _step1Title;
        public string Step1Title
        {
            get => _step1Title;
            set
            {
                _step1Title = value;
                OnPropertyChanged();
            }
        }

        private string _step1SubTitle;
        public string Step1SubTitle
        {
            get => _step1SubTitle;
            set
            {
                _step1SubTitle = value;
                OnPropertyChanged();
            }
        }


        private string _step1Date;
        public string Step1Date
        {
            get => _step1Date;
            set
            {
                _step1Date = value;
                OnPropertyChanged();
            }
        }

        public string Step1Icon
        {
            get
            {
                // A finished step shows a check icon and a pending step shows a clock icon.
                return Step1Success ? Icons.CheckCircle : Icons.AccessTime;
            }
        }

        public Color Step1IconColor
        {
            get
            {
                // Parsed from hex on every read. One fixed color marks success and another marks a
                // pending step.
                return Color.FromHex(Step1Success ? "#0EC085" : "#B8B8B8");
            }
        }




        private bool _step2Success;
        public bool Step2Success
        {
            get => _step2Success;
            set
            {
                _step2Success = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Step2Icon));
                OnPropertyChanged(nameof(Step2IconColor));
            }
        }

        private bool _step2Processing;
        public bool Step2Processing
        {
            get => _step2Processing;
            set
            {
                _step2Processing = value;
                OnPropertyChanged();
            }
        }
        private bool _step2Visible;
        public bool Step2Visible
        {
            get => _step2Visible;
            set
            {
                _step2Visible = value;
                OnPropertyChanged();
            }
        }

        private bool _step2NextStepVisible;
        public bool Step2NextStepVisible
        {
            get => _step2NextStepVisible;
            set
            {
                _step2NextStepVisible = value;
                OnPropertyChanged();
            }
        }

        private string _step2Title;
        public string Step2Title
        {
            get => _step2Title;
            set
            {
                _step2Title = value;
                OnPropertyChanged();
            }
        }

        private string _step2SubTitle;
        public string Step2SubTitle
        {
            get => _step2SubTitle;
            set
            {
                _step2SubTitle = value;
                OnPropertyChanged();
            }
        }


        private string _step2Date;
        public string Step2Date
        {
            get => _step2Date;
            set
            {
                _step2Date = value;
                OnPropertyChanged();
            }
        }

        public string Step2Icon
        {
            get
            {
                return Step2Success ? Icons.CheckCircle : Icons.AccessTime;
            }
        }

        public Color Step2IconColor
        {
            get
            {
                return Color.FromHex(Step2Success ? "#0EC085" : "#B8B8B8");
            }
        }




        /// <summary>
        /// Step 3 is confirmation; for status 3 or -1 it also shows the cancellation.
        /// </summary>
        private bool _step3Success;
        public bool Step3Success
        {
            get => _step3Success;
            set
            {
                _step3Success = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Step3Icon));
                OnPropertyChanged(nameof(Step3IconColor));
            }
        }

        private bool _step3Processing;
        public bool Step3Processing
        {
            get => _step3Processing;
            set
            {
                _step3Processing = value;
                OnPropertyChanged();
            }
        }
        private bool _step3Visible;
        public bool Step3Visible
        {
            get => _step3Visible;
            set
            {
                _step3Visible = value;
                OnPropertyChanged();
            }
        }

        private bool _step3NextStepVisible;
        public bool Step3NextStepVisible
        {
            get => _step3NextStepVisible;
            set
            {
                _step3NextStepVisible = value;
                OnPropertyChanged();
            }
        }



        private string _step3Title;
        public string Step3Title
        {
            get => _step3Title;
            set
            {
                _step3Title = value;
                OnPropertyChanged();
            }
        }

        private string _step3SubTitle;
        public string Step3SubTitle
        {
            get => _step3SubTitle;
            set
            {
                _step3SubTitle = value;
                OnPropertyChanged();
            }
        }


        private string _step3Date;
        public string Step3Date
        {
            get => _step3Date;
            set
            {
                _step3Date = value;
                OnPropertyChanged();
            }
        }

        public string Step3Icon
        {
            get
            {
                // A cancelled order counts as a finished step 3, but shows a cancel icon instead
                // of a check. This reads the field lastData, which UpdateStatus assigns before
                // SetStep3Details sets Step3Success. That order lets the change notice pick up the
                // new status.
                if (Step3Success && lastData != null && (lastData.Status == 3 || lastData.Status == -1))
                {
                    return Icons.Cancel;
                }
                return Step3Success ? Icons.CheckCircle : Icons.AccessTime;
            }
        }

        public Color Step3IconColor
        {
            get
            {
                // Uses the same test as Step3Icon, so a cancelled step gets its own color instead
                // of the success color.
                if (Step3Success && lastData != null && (lastData.Status == 3 || lastData.Status == -1))
                {
                    return Color.FromHex("#D82323");
                }
                return Color.FromHex(Step3Success ? "#0EC085" : "#B8B8B8");
            }
        }




        /// <summary>
        /// Step 4 is preparation, followed by on the way (delivery) or ready for pickup.
        /// </summary>
        private bool _step4Success;
        public bool Step4Success
        {
            get => _step4Success;
            set
            {
                _step4Success = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Step4Icon));
                OnPropertyChanged(nameof(Step4IconColor));
            }
        }

        private bool _step4Processing;
        public bool Step4Processing
        {
            get => _step4Processing;
            set
            {
                _step4Processing = value;
                OnPropertyChanged();
            }
        }
        private bool _step4Visible;
        public bool Step4Visible
        {
            get => _step4Visible;
            set
            {
                _step4Visible = value;
                OnPropertyChanged();
            }
        }

        private bool _step4NextStepVisible;
        public bool Step4NextStepVisible
        {
            get => _step4NextStepVisible;
            set
            {
                _step4NextStepVisible = value;
                OnPropertyChanged();
            }
        }

        private string _step4Title;
        public string Step4Title
        {
            get => _step4Title;
            set
            {
                _step4Title = value;
                OnPropertyChanged();
            }
        }

        private string _step4SubTitle;
        public string Step4SubTitle
        {
            get => _step4SubTitle;
            set
            {
                _step4SubTitle = value;
                OnPropertyChanged();
            }
        }


        private string _step4Date;
        public string Step4Date
        {
            get => _step4Date;
            set
            {
                _step4Date = value;
                OnPropertyChanged();
            }
        }

        public string Step4Icon
        {
            get
            {
                return Step4Success ? Icons.CheckCircle : Icons.AccessTime;
            }
        }

        public Color Step4IconColor
        {
            get
            {
                return Color.FromHex(Step4Success ? "#0EC085" : "#B8B8B8");
            }
        }



        /// <summary>
        /// Step 5 is the end state, delivered or picked up; its visibility and success follow the
        /// time checks in SetStep5Details.
        /// </summary>
        private bool _step5Success;
        public bool Step5Success
        {
            get => _step5Success;
            set
            {
                _step5Success = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Step5Icon));
                OnPropertyChanged(nameof(Step5IconColor));
            }
        }

        private bool _step5Processing;
        public bool Step5Processing
        {
            get => _step5Processing;
            set
            {
                _step5Processing = value;
                OnPropertyChanged();
            }
        }
        private bool _step5Visible;
        public bool Step5Visible
        {
            get => _step5Visible;
            set
            {
                _step5Visible = value;
                OnPropertyChanged();
            }
        }

        private bool _step5NextStepVisible;
        public bool Step5NextStepVisible
        {
            get => _step5NextStepVisible;
            set
            {
                _step5NextStepVisible = value;
                OnPropertyChanged();
            }
        }

        private string _step5Title;
        public string Step5Title
        {
            get => _step5Title;
            set
            {
                _step5Title = value;
                OnPropertyChanged();
            }
        }

        private string _step5SubTitle;
        public string Step5SubTitle
        {
            get => _step5SubTitle;
            set
            {
                _step5SubTitle = value;
                OnPropertyChanged();
            }
        }


        private string _step5Date;
        public string Step5Date
        {
            get => _step5Date;
            set
            {
                _step5Date = value;
                OnPropertyChanged();
            }
        }

        public string Step5Icon
        {
            get
            {
                return Step5Success ? Icons.CheckCircle : Icons.AccessTime;
            }
        }

        public Color Step5IconColor
        {
            get
            {
                return Color.FromHex(Step5Success ? "#0EC085" : "#B8B8B8");
            }
        }

        #endregion

        /// <summary>
        /// Applies a status record to the step properties. Status 0 and 9 show steps 1–2; 1 shows
        /// steps 1–3; 2, 3, -1 and 4 show all five, with their contents chosen by the status and
        /// elapsed time. Any other code only hides steps 3–5 and leaves steps 1–2 as they were.
        /// </summary>
        public void UpdateStatus(AppDataFactory.StatusData data) {

            if (data == null) { return; }

            // Throttle: an update with the same status as the last one is ignored if it comes
            // within a minute of it. For example, status 2 at 12:00:00 is applied, status 2 at
            // 12:00:40 is dropped, and status 2 at 12:01:10 is applied again. That later call lets
            // the time-based steps 4 and 5 move forward. A changed status is always applied.
            if (lastData != null && lastData.Status == data.Status)
            {
                if (DateTime.Now.AddMinutes(-1) < LastDataDateTime)
                {
                    return;
                }

            }

            // The record and its time are stored before the steps are rebuilt, because Step3Icon
            // and Step3IconColor read lastData while the setters run.
            lastData = data;
            LastDataDateTime = DateTime.Now;

            // Runs on every accepted update, before the steps are rebuilt.
            CurrentState.SaveOrders();

            // Steps 3–5 are hidden first, so a step not set by the branch for this status stays
            // hidden.
            ResetStates();

            // Order arrived on server side

            if (data.Status == 0 || data.Status == 9)
            {
                SetStep1Details();
                SetStep2Details(data);
            }

            // Order was received and waiting for confirmation

            if (data.Status == 1)
            {
                SetStep1Details();
                SetStep2Details(data);
                SetStep3Details(data);
            }

            // Order is confirmed or cancelled

            if (data.Status == 2 || data.Status == 3 || data.Status == -1)
            {
                SetStep1Details();
                SetStep2Details(data);
                SetStep3Details(data);

                SetStep4Details(data);
                SetStep5Details(data);
            }

            // Order was closed

            if (data.Status == 4)
            {
                SetStep1Details();
                SetStep2Details(data);
                SetStep3Details(data);

                SetStep4Details(data);
                SetStep5Details(data);
            }



            // && binds tighter than ||, so the loop plays when step 4 has succeeded and step 5 is
            // still hidden, or when the order is on the way and not yet closed. This test must
            // follow the Set calls, because it reads the step flags they just set.
            if (Step4Visible && Step4Success && !Step5Visible || (data.IsOnTheWay && data.Status != 4))
            {
                AnimationLoop = true;
                Animation = "indelivery";
            }
            else
            {
                // The animation is reset only when it differs, so a repeated success state does
                // not restart the non-looping animation.
                if (Animation != "success")
                {
                    AnimationLoop = false;
                    Animation = "success";
                }
            }

        }

        public void SetStep1Details()
        {
            Step1Title = "Bestellt";
            Step1SubTitle = "Sie haben über App bestellt";
            // Dates are formatted as day.month.year hours:minutes, for example 05.03.2024 18:42.
            Step1Date = Order.CreatedDate.ToString("dd.MM.yyyy HH:mm");

            Step1NextStepVisible = true;
            Step1Processing = false;
            Step1Visible = true;
            Step1Success = true;
        }

        public void SetStep2Details(AppDataFactory.StatusData data)
        {

            // Step 2 is still waiting while the status is 0 or 9. Its title then depends on
            // whether the order is paid online, and its link to step 3 is hidden.
            Step2Processing = data.Status == 0 || data.Status == 9;
            Step2NextStepVisible = !Step2Processing;
            Step2Title = Step2Processing ? ((Order.IsOnlinePayment()) ? "Warten auf Bezahlung" : "Warten auf Empfang") : "Empfangen";
            Step2SubTitle = "Wir haben Ihre Bestellung empfangen";
            Step2Date = data.TransferDate.ToString("dd.MM.yyyy HH:mm");
            Step2Visible = true;
            // Any status from confirmation onward, including cancellation and closing, counts step
            // 2 as done.
            Step2Success = (data.Status == 1 || data.Status == 2 || data.Status == 3 || data.Status == -1 || data.Status == 4);
        }

        public void SetStep3Details(AppDataFactory.StatusData data)
        {

            // Status 1 means waiting for confirmation. Cancellation (3 or -1) hides the link to
            // step 4, because the flow ends here.
            Step3Processing = data.Status == 1;
            Step3NextStepVisible = (data.Status != 3 && data.Status != -1 && !Step3Processing);
            // A confirmed title includes the confirmation time in minutes; for example,
            // ConfirmationValue 30 gives "Bestätigt (30 Minuten)".
            Step3Title = (data.Status == 3 || data.Status == -1) ? "Storniert" : Step3Processing ? "Warten auf Bestätigung" : "Bestätigt (" + data.ConfirmationValue + " Minuten)";
            Step3SubTitle = (data.Status == 3 || data.Status == -1) ? "Ihre Bestellung wurde leider storniert": Step3Processing ? "Ihre Bestellung wartet auf Bestätigung" : "Wir haben Ihre Bestellung bestätigt";
            Step3Date = Order.CreatedDate.ToString("dd.MM.yyyy HH:mm");
            Step3Visible = true;
            Step3Success = (data.Status == 2 || data.Status == 3 || data.Status == -1 || data.Status == 4);
        }

        public void SetStep4Details(AppDataFactory.StatusData data)
        {

            // Preparation is shown while the order is on the way, or while it is confirmed (status
            // 2) and fewer than 25 minutes (delivery) or 15 minutes (pickup) have passed since
            // OptimizedCreatedDate. A closed order (4) is never in preparation. For example, a
            // delivery order with an optimized time of 12:00 checked at 12:10: the threshold 11:45
            // is earlier than 12:00, so the step is processing.
            Step4Processing = data.Status != 4 && (data.IsOnTheWay || ((Order.IsDelivery ? DateTime.Now.AddMinutes(-25) : DateTime.Now.AddMinutes(-15)) < Order.OptimizedCreatedDate() && data.Status == 2));
            // The link to step 5 is shown here only for closed orders. SetStep5Details may hide it
            // again.
            Step4NextStepVisible = data.Status == 4 && !Step4Processing;
            Step4Title = Step4Processing ? "Wird zubereitet" : Order.IsDelivery ? "Unterwegs" : "Abholbereit";
            Step4SubTitle = Order.IsDelivery ? "Ihre Bestellung ist am Weg zu Ihnen" : "Ihre Bestellung ist jetzt abholbereit";
            Step4Date = Order.CreatedDate.ToString("dd.MM.yyyy HH:mm");
            // For a cancelled order, step 4 appears only if it was already on the way; in every
            // other case it is visible.
            Step4Visible = (data.Status == 3 || data.Status == -1) ? data.IsOnTheWay && data.Status != 4 : true;
            // Success is the opposite time check of the one above: a closed order, or a confirmed
            // order whose 25 or 15 minutes have passed. In the 12:00 example, a check at 12:30
            // gives a threshold of 12:05, which is not earlier than 12:00, so the step succeeds.
            Step4Success = data.Status == 4 || ((Order.IsDelivery ? DateTime.Now.AddMinutes(-25) : DateTime.Now.AddMinutes(-15)) >= Order.OptimizedCreatedDate() && (data.Status == 2 || data.Status == 4));
        }

        /// <summary>
        /// Must run after SetStep4Details, because it reads Step4Success and Step4NextStepVisible
        /// and may clear the latter.
        /// </summary>
        public void SetStep5Details(AppDataFactory.StatusData data)
        {

            // Step4NextStepVisible is true only for status 4 at this point, so processing here
            // means step 4 succeeded on a closed order.
            Step5Processing = Step4Success && Step4NextStepVisible && (data.Status == 4 || DateTime.Now.AddMinutes(-30) < Order.OptimizedCreatedDate());
            Step5NextStepVisible = false;
            Step5Title = Order.IsDelivery ? "Geliefert" : "Abgeholt";
            Step5SubTitle = "Abgeschlossen";
            Step5Date = Order.CreatedDate.ToString("dd.MM.yyyy HH:mm");
            // Step 5 appears once step 4 succeeded and the order is closed, or once 55 minutes
            // (delivery) or 30 minutes (pickup) have passed since OptimizedCreatedDate. For
            // example, a pickup order at 12:00 shows it from 12:30.
            Step5Visible = Step4Success && (data.Status == 4 || ((Order.IsDelivery ? DateTime.Now.AddMinutes(-55) : DateTime.Now.AddMinutes(-30)) >= Order.OptimizedCreatedDate()));

            // Without a visible step 5, the link below step 4 would point at nothing, so it is
            // hidden.
            if (!Step5Visible)
            {
                Step4NextStepVisible = false;
            }

            // Step 5 has no pending state of its own; whenever it is shown, it counts as done.
            Step5Success = Step5Visible;
        }

        /// <summary>
        /// Only steps 3–5 are reset, because steps 1 and 2 are set again by every status branch in
        /// UpdateStatus.
        /// </summary>
        public void ResetStates()
        {
            Step3Visible = false;
            Step4Visible = false;
            Step5Visible = false;
        }


    }
}
