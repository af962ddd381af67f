/*
 * A view model for a dialog that creates or edits a manual favourite: it holds a first name, last
 * name, phone number and avatar image, and exposes commands to save, close, pick an avatar file
 * and clear each text field. One constructor starts empty, one copies from an IPerson, and one
 * copies from a TeamMember, taking its avatar from a cache and keeping its id. The text setters
 * raise change notices for the matching validity flags and refresh SaveCommand, so Save is enabled
 * only while a name and a callable number are present. Saving encodes the avatar as PNG bytes,
 * passes it with the fields to the team service, then raises RequestClose.
 */
using Microsoft.Win32;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.UI.Command;
using Velrovo.IXNERO.UI.Converters;
using Velrovo.Net.Services.TeamServices;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public class ManualFavouriteViewModel : BindableBase
    {
        private string firstName = "";
        private string lastName = "";
        private string phoneNumber = "";
        private ImageSource avatar;
        private readonly long? id;
        private readonly ITeamService teamService;
        private string avatarName;

        /// <summary>
        /// The bool is true when the dialog ends through a save and false when it is closed without
        /// saving.
        /// </summary>
        public event EventHandler<bool> RequestClose;

        protected virtual void OnRequestClose(bool e)
        {
            RequestClose?.Invoke(this, e);
        }

        public string FirstName
        {
            get => firstName;
            set
            {
                // Raising NameOk and refreshing SaveCommand here lets the Save button enable or
                // disable as each character is typed.
                firstName = value;
                OnPropertyChanged(nameof(FirstName));
                OnPropertyChanged(nameof(NameOk));
                SaveCommand.RaiseCanExecuteChanged();
            }
        }
        public string LastName
        {
            get => lastName;
            set
            {
                lastName = value;
                OnPropertyChanged(nameof(LastName));
                OnPropertyChanged(nameof(NameOk));
                SaveCommand.RaiseCanExecuteChanged();
            }
        }
        public bool NameOk
        {
            get
            {
                // Either name is enough: FirstName "" with LastName "Smith" gives true, while both
                // null or empty gives false.
                return (!string.IsNullOrEmpty(FirstName) || !string.IsNullOrEmpty(LastName));
            }
        }
        public string PhoneNumber
        {
            get => phoneNumber;
            set
            {
                phoneNumber = value;
                OnPropertyChanged(nameof(PhoneNumber));
                OnPropertyChanged(nameof(PhnoeNumberOk));
                SaveCommand.RaiseCanExecuteChanged();
            }
        }
        public bool PhnoeNumberOk
        {
            get
            {
                // The number counts as valid only when the converter turns it into a non-empty
                // string for calling.
                return (!string.IsNullOrEmpty(PhoneNumberConverter.FormatNumberForCalling(phoneNumber)));
            }
        }
        
        public ImageSource Avatar
        {
            get
            {
                return avatar;
            }
            set
            {
                avatar = value;
                OnPropertyChanged(nameof(Avatar));
            }
        }

        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand CloseCommand { get; private set; }

        public RelayCommand LoadAvatar { get; private set; }

        public RelayCommand ClearFirstNameCommand { get; private set; }
        public RelayCommand ClearLastNameCommand { get; private set; }
        public RelayCommand ClearPhoneNumberCommand { get; set; }

        public ManualFavouriteViewModel(ITeamService teamService)
        {
            this.teamService = teamService;
            // The commands are created first because the property setters call
            // SaveCommand.RaiseCanExecuteChanged, which the chained constructors reach when they
            // assign properties.
            SaveCommand = new RelayCommand(PerformSave,CanSave);
            CloseCommand = new RelayCommand(SignalClose);
            LoadAvatar = new RelayCommand(PerformLoadAvatar);
            ClearFirstNameCommand = new RelayCommand(PerformClearFirstName);
            ClearLastNameCommand = new RelayCommand(PerformClearLastName);
            ClearPhoneNumberCommand = new RelayCommand(PerformClearPhoneNumber);
        }

        /// <summary>
        /// The id stays null here, and a converted avatar gets a new random GUID as its name.
        /// </summary>
        public ManualFavouriteViewModel(IPerson person, ITeamService teamService) : this(teamService)
        {
            FirstName = person.FirstName;
            lastName = person.LastName;
            PhoneNumber = person.DisplayLine2;
            if(person.Avatar !=null)
            {
                ImageConverter imageConverter = new ImageConverter();
                Avatar = (ImageSource)imageConverter.Convert(new object[] { person.Avatar }, typeof(ImageSource), null, System.Globalization.CultureInfo.InvariantCulture);
                avatarName = Guid.NewGuid().ToString();
            }
        }
        /// <summary>
        /// The cache is keyed by RemoteAvatarId, which also becomes avatarName, and the
        /// TeamMemberId is kept so the save passes it on.
        /// </summary>
        public ManualFavouriteViewModel(TeamMember teamMember, ITeamService teamService, IAvatarCache<string> avatarCache) : this(teamService)
        {
            FirstName = teamMember.FirstName;
            LastName = teamMember.LastName;
            phoneNumber = teamMember.InternalNumber;
            Avatar = avatarCache.Cache(teamMember.RemoteAvatarId,teamMember.Avatar);
            avatarName = teamMember.RemoteAvatarId;
            id = teamMember.TeamMemberId;
        }

        private void PerformSave()
        {
            // A missing avatar reaches the service as a null byte array.
            teamService.SaveManualFavourite(FirstName, LastName, PhoneNumber, ImageToByteArray(Avatar), avatarName, id);
            OnRequestClose(true);
        }

        private bool CanSave()
        {
            return (NameOk && PhnoeNumberOk);
        }

        private void SignalClose()
        {
            OnRequestClose(false);
        }

        /// <summary>
        /// The dialog result is not read; a cancelled dialog leaves FileName empty, so the check
        /// below keeps the current avatar.
        /// </summary>
        private void PerformLoadAvatar()
        {
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Filter = "Image Files(*.PNG;*.BMP;*.JPG;*.GIF)|*.PNG;*.BMP;*.JPG;*.GIF"
            };
            fileDialog.ShowDialog();
            if(!string.IsNullOrEmpty(fileDialog.FileName))
            {
                Avatar = new BitmapImage(new Uri(fileDialog.FileName));
                // The full file path becomes the avatar name.
                avatarName = fileDialog.FileName;
            }
        }
        private void PerformClearFirstName()
        {
            // Clearing goes through the setter so the validity flags and Save's state update too.
            FirstName = "";
        }
        private void PerformClearLastName()
        {
            LastName = "";
        }

        private void PerformClearPhoneNumber()
        {
            PhoneNumber = "";
        }

        /// <summary>
        /// Returns null when there is no image or it is not a BitmapSource, otherwise the bytes of
        /// a single-frame PNG.
        /// </summary>
        private byte[] ImageToByteArray(ImageSource imageIn)
        {
            if(imageIn == null)
            {
                return null;
            }
            byte[] result = null;

            BitmapSource source = imageIn as BitmapSource;

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            if (source != null)
            {
                encoder.Frames.Add(BitmapFrame.Create(source));
                using (var ms = new System.IO.MemoryStream())
                {
                    encoder.Save(ms);
                    // ToArray returns the stream's bytes as a new array, so the result stays
                    // usable after the stream is disposed.
                    result = ms.ToArray();
                }
            }
            return result;
        }
    }
}
