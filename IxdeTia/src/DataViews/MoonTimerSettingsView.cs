/*
 * Bindable timer settings backed by a single MoonTimerSettings row. The constructor loads the
 * first row, or defaults when none exists, and every property setter writes its field, raises
 * change notification and calls Update, which saves the whole row at once. NoSounds, EnableBeeps
 * and EnableVoice are kept consistent: silence turns both sound modes off, and the two modes
 * exclude each other.
 */
using System.Linq;
using IxdeTia.Data.Entities;
using IxdeTia.Extensions;
using IxdeTia.Helpers;

namespace IxdeTia.DataViews
{
    public class MoonTimerSettingsView : BaseNotify
    {
        bool noSounds, enableBeeps, enableVoice;
        int promptSeconds;
        bool useLedMoonBoard;
        public bool UseLedMoonBoard
        {
            get
            {
                return useLedMoonBoard;
            }
            set
            {
                useLedMoonBoard = value;
                this.SetPropertyChanged<bool>(ref useLedMoonBoard, value);
                Update();
            }
        }
        /// <summary>
        /// First settings row, or null until Update inserts one; later Updates reuse it, so the row
        /// is inserted once and then updated.
        /// </summary>
        MoonTimerSettings entity;
        public int PromptSeconds
        {
            get
            {
                return promptSeconds;
            }
            set
            {
                promptSeconds = value;
                this.SetPropertyChanged<int>(ref promptSeconds, value);
                Update();
            }
        }
        public bool NoSounds
        {
            get
            {
                return noSounds;
            }
            set
            {
                noSounds = value;
                this.SetPropertyChanged<bool>(ref noSounds, value);
                if (value)
                {
                    // Fields are cleared directly rather than through their setters, so the change
                    // is saved once by the Update below.
                    enableBeeps = false;
                    enableVoice = false;
                    SetPropertyChanged("EnableBeeps");
                    SetPropertyChanged("EnableVoice");
                }
                Update();
            }
        }
        public bool EnableVoice
        {
            get
            {
                return enableVoice;
            }
            set
            {
                // Turning voice on switches beeps off through the EnableBeeps setter, which saves
                // on its own; with beeps on, setting voice true therefore writes the row twice.
                if (value && EnableBeeps)
                    EnableBeeps = false;
                enableVoice = value;
                SetPropertyChanged("EnableVoice");
                // Choosing a sound mode ends silence; the field is set directly to skip the
                // NoSounds setter's reset of both modes, and the row is saved after it.
                if (value && NoSounds)
                {
                    noSounds = false;
                    SetPropertyChanged("NoSounds");
                }
                Update();
            }
        }
        public bool EnableBeeps
        {
            get
            {
                return enableBeeps;
            }
            set
            {
                // Mirror of EnableVoice: turning beeps on turns voice off and ends silence.
                if (value && EnableVoice)
                    EnableVoice = false;
                enableBeeps = value;
                SetPropertyChanged("EnableBeeps");
                if (value && NoSounds)
                {
                    noSounds = false;
                    SetPropertyChanged("NoSounds");
                }
                Update();
            }
        }
        public MoonTimerSettingsView()
        {
            GetEntity();
        }
        void GetEntity(bool populateThis = false)
        {
            // With no row, beeps on and a 5-second prompt become the defaults, and nothing is
            // stored until a setter calls Update.
            entity = App.Workunit.Context.Table<MoonTimerSettings>().FirstOrDefault();
            if (entity.IsNull()) 
            {
                enableBeeps = true;
                promptSeconds = 5;
                return;
            }
            enableBeeps = entity.EnableBeeps;
            enableVoice = entity.EnableVoice;
            promptSeconds = entity.PromptSeconds;
            noSounds = entity.NoSounds;
            useLedMoonBoard = entity.UseLedMoonBoard;
        }
        public void Update()
        {
            // Copies every property into the entity, inserting it on the first save and updating
            // it afterwards.
            bool isNew = false;
            if (entity.IsNull())
            {
                entity = new MoonTimerSettings();
                isNew = true;
            }
            entity.EnableBeeps = EnableBeeps;
            entity.EnableVoice = EnableVoice;
            entity.PromptSeconds = PromptSeconds;
            entity.NoSounds = NoSounds;
            entity.UseLedMoonBoard = UseLedMoonBoard;
            if (isNew)
                App.Workunit.Context.Insert(entity);
            else
                App.Workunit.Context.Update(entity);
        }
    }
}
