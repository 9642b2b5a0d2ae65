/*
 * Backs a four-digit access-code keypad. It builds ten digit buttons, a delete button, a cancel
 * button and four display fields, and turns key presses into an entry list. AddCommand appends
 * digits and colours the fields; the fourth digit joins the list into AccessCode, copies it to the
 * attached device's credentials when one is set, and raises Completed. RemoveCommand deletes the
 * last digit, DoneCommand raises Canceled unless busy, and ClearKeyPad empties the list and the
 * fields for another entry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Lanterex;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Infrastructure.ViewModels
{
    public class AccesCodeDeviceViewModel2 : ViewModelBase, IAccesCodeDeviceViewModel
    {
        ICommand addCommand;
        ICommand removeCommand;
        ICommand doneCommand;
        IList<IAccessCodeButton> _keypad;
        IList<IAccessCodeField> _keyCode;
        List<int> _accessCodeEntryList;
        /// <summary>
        /// Number of digits that completes a code; KeyCode is built with this many fields, indexed
        /// 0 to 3.
        /// </summary>
        const int MAX_ACCESSCODE_LENGTH = 4;
        const int MAX_NUMERIC_ONLY_KEYPAD_LENGTH = 9;
        /// <summary>
        /// Serves both as the keypad list capacity and as the cancel button's value 11; delete uses
        /// 10 and the digits use 0 to 9.
        /// </summary>
        const int MAX_KEYPAD_LENGTH_WITH_CANCEL_DELETE = 11;

        public IDiscoveredDeviceViewModel Maylake { get; private set; }


        string _accessCode = string.Empty;

        #region Contructors
        /// <summary>
        /// Keypad ends up with digits 0 to 9 at indexes 0 to 9, delete at 10 and cancel at 11.
        /// Reading AddCommand, RemoveCommand and DoneCommand here creates those commands on first
        /// use.
        /// </summary>
        public AccesCodeDeviceViewModel2() : base()
        {
            // Init numeric keys
            for (int i = 0; i <= 9; i++)
            {
                IAccessCodeButton acbvm = new AccessCodeDigitButtonViewModel(i, AddCommand);
                Keypad.Add(acbvm);
            }

            // Init delete key
            Keypad.Add(new AccessCodeSpecialButtonViewModel(10, RemoveCommand) { Text = "DELETE" });

            // Init done key
            Keypad.Add(new AccessCodeSpecialButtonViewModel(MAX_KEYPAD_LENGTH_WITH_CANCEL_DELETE, DoneCommand) { Text = "CANCEL" });

            for (int i = 0; i <= 3; i++)
            {
                KeyCode.Add(new AccessCodeFieldViewModel(i));
            }
        }


        public AccesCodeDeviceViewModel2(IDiscoveredDeviceViewModel d) : this()
        {
            this.Maylake = d;
        }

        /// <summary>
        /// The device can be attached or swapped at any time before the fourth digit; with no
        /// device, the code is still built and Completed still fires.
        /// </summary>
        public void SetDevice(IDiscoveredDeviceViewModel d)
        {
            this.Maylake = d;
        }

        #endregion

        #region Members

        #region Commands

        /// <summary>
        /// Returns a command to see the AccesCode  Credentials UI
        /// </summary>
        public virtual ICommand DoneCommand
        {
            get
            {
                if (doneCommand == null)
                {
                    // Built once on first access. Presses are ignored while IsBusy is true, and
                    // the one-millisecond delay gives the async lambda something to await.
                    doneCommand = new RelayCommand(
                        async () =>
                        {
                            if (IsBusy == true)
                            {
                                return;
                            }
                            this.Canceled?.Invoke(this, EventArgs.Empty);
                            await Task.Delay(1);
                        });
                }
                return doneCommand;
            }
        }

        public event EventHandler Canceled;
        public event EventHandler Completed;

        /// <summary>
        /// Returns a command to add Access key
        /// </summary>

        public ICommand AddCommand
        {
            get
            {
                if (addCommand == null)
                {
                    // With 0 to 2 digits entered, the digit is appended (count becomes 1 to 3) and
                    // the field at count-1 shows it. With 3 digits, the fourth is appended and the
                    // list joined, so [1,2,3,4] gives "1234", and Completed is raised. A press
                    // with 4 digits already entered changes nothing.
                    addCommand = new RelayCommand<int>(
                            async (value) =>
                            {
                                if (AccessCodeEntryList.Count == MAX_ACCESSCODE_LENGTH)
                                {
                                    // should never get here, but just to be safe
                                    return;
                                }

                                if (AccessCodeEntryList.Count == (MAX_ACCESSCODE_LENGTH - 1))
                                {
                                    // auto exit the UI
                                    // Add the last digit to the Access Code entry list
                                    AccessCodeEntryList.Add(value);
                                    // add next code to the string
                                    AccessCode = string.Join(string.Empty, AccessCodeEntryList.ToArray());
                                    if (this.Maylake != null)
                                        this.Maylake.Credentials.AccessCode = this.AccessCode;

                                    this.Completed?.Invoke(this, EventArgs.Empty);
                                }
                                // Checked after the final-digit branch: that branch raises the
                                // count to 4, so this test fails and the digit is not added a
                                // second time.
                                if (AccessCodeEntryList.Count <= (MAX_ACCESSCODE_LENGTH - 2))
                                {
                                    AccessCodeEntryList.Add(value);
                                }

                                // col indexes the digit just added. The field after it is
                                // highlighted too, marking the next position, except after the
                                // fourth digit.
                                int col = AccessCodeEntryList.Count - 1;
                                KeyCode[col].Text = value.ToString();
                                KeyCode[col].Color = "#0075D3";
                                if (col < (MAX_ACCESSCODE_LENGTH - 1))
                                {
                                    KeyCode[col + 1].Color = "#0075D3";
                                }

                                await Task.Delay(1);
                                return;
                            });

                }
                return addCommand;
            }
        }

        /// <summary>
        /// Returns a command to remove access key
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                if (removeCommand == null)
                {
                    // Does nothing on an empty list. Otherwise it removes the last digit and
                    // blanks its field, and the following field loses its highlight. The removed
                    // field keeps its highlight as the new next position, except at index 0, where
                    // it is reset as well.
                    removeCommand = new RelayCommand(
                            async () =>
                            {
                                int col = -1;
                                if (AccessCodeEntryList.Count > 0)
                                {
                                    col = AccessCodeEntryList.Count - 1;
                                    AccessCodeEntryList.RemoveAt(col);
                                    KeyCode[col].Text = string.Empty;
                                    if (col + 1 < MAX_ACCESSCODE_LENGTH)
                                        KeyCode[col + 1].Color = "000000";
                                    if (col == 0)
                                        KeyCode[col].Color = "000000";
                                }
                                await Task.Delay(1);
                                return;
                            });

                }
                return removeCommand;
            }
        }

        /// <summary>
        /// Created lazily and filled by the constructor; the capacity only sizes the list
        /// initially.
        /// </summary>
        public IList<IAccessCodeButton> Keypad
        {
            get
            {
                if (_keypad == null)
                {
                    _keypad = new List<IAccessCodeButton>(MAX_KEYPAD_LENGTH_WITH_CANCEL_DELETE);
                }
                return _keypad;
            }
        }

        public IList<IAccessCodeField> KeyCode
        {
            get
            {
                if (_keyCode == null)
                {
                    _keyCode = new List<IAccessCodeField>(MAX_ACCESSCODE_LENGTH);
                }
                return _keyCode;
            }
        }

        /// <summary>
        /// Digits entered so far. AddCommand never takes it past four entries, and the two commands
        /// keep it in step with the KeyCode fields.
        /// </summary>
        public List<int> AccessCodeEntryList
        {
            get
            {
                if (_accessCodeEntryList == null)
                {
                    _accessCodeEntryList = new List<int>(MAX_ACCESSCODE_LENGTH);
                }
                return _accessCodeEntryList;
            }
        }


        /// <summary>
        /// Empties the entry list at once, then blanks the fields from last to first with a pause
        /// after each. With the default 200 that is about 800 ms over four fields plus a final 20
        /// ms. AccessCode and the device credentials are not changed.
        /// </summary>
        public async Task ClearKeyPad(int millisecondsDelay = 200)
        {
            AccessCodeEntryList.Clear();
            for (int i = KeyCode.Count-1; i >= 0; i--)
            {
                var acvm = KeyCode[i];
                acvm.Text = string.Empty;
                acvm.Color = "000000";
                await Task.Delay(millisecondsDelay);
            }
            await Task.Delay(20);
        }

        #endregion
        /// <summary>
        /// Set only when the fourth digit completes a code; every set raises a change notification,
        /// even when the value is the same.
        /// </summary>
        public string AccessCode
        {
            get
            {
                return _accessCode;
            }
            set
            {
                _accessCode = value;
                RaisePropertyChanged(() => AccessCode);
            }
        }

        #endregion
    }
}
