/*
 * Picture button that shows one of two image sets, depending on a toggled flag. Callers assign six
 * images: an up, down and disabled image for the normal state and for the toggled state.
 * UpdateImages copies the pair that fits the current Enabled and Toggled values into the base
 * button's UpImage and DownImage. Changing Toggled or Enabled picks the pair again, while an image
 * setter does so only when its image belongs to the state now shown. Mouse presses are passed on
 * through events of its own.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Controls;

namespace DRAVEVIO.Robotics.Processes.Arc
{
	/// <summary>
	/// Summary description for ArcToggleButton.
	/// </summary>
	class ArcToggleButton : TpsCtrlPicButtonEx
    {
        Image _upImage, _downImage, _disabledImage;
        Image _toggledUpImage, _toggledDownImage, _toggledDisabledImage;

        /// <summary>
        /// Starts false, so the normal image set is the one used until Toggled is set.
        /// </summary>
        bool _toggled;

        public ArcToggleButton()
        {
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~ArcToggleButton()
        {
            Dispose(false);
        }

        #region Events
        
        /// <summary>
        /// Hides the base event. Handlers attached through this type are raised from OnMouseUp
        /// after the base handling has run.
        /// </summary>
        public new event System.Windows.Forms.MouseEventHandler MouseUp;
        
        public new event System.Windows.Forms.MouseEventHandler MouseDown;
                
        #endregion

        #region Public properties
        public Image UpImage
        {
            get
            {
                return _upImage;
            }
            set
            {
                // The check compares references, so assigning the same image again does nothing,
                // not even a repaint.
                if (_upImage != value)
                {
                    _upImage = value;
                    // An image for a state that is not on screen is only stored. UpdateImages
                    // picks it up once Enabled or Toggled changes to that state.
                    if (Enabled && !_toggled)
                    {
                        UpdateImages();
                    }
                }
            }
        }

        public Image DownImage
        {
            get
            {
                return _downImage;
            }
            set
            {
                if (_downImage != value)
                {
                    _downImage = value;
                    if (Enabled && !_toggled)
                    {
                        UpdateImages();
                    }
                }
            }
        }

        public Image DisabledImage
        {
            get
            {
                return _disabledImage;
            }
            set
            {
                if (_disabledImage != value)
                {
                    _disabledImage = value;
                    if (!Enabled && !_toggled)
                    {
                        UpdateImages();
                    }
                }
            }
        }

        public Image ToggledUpImage
        {
            get
            {
                return _toggledUpImage;
            }
            set
            {
                if (_toggledUpImage != value)
                {
                    _toggledUpImage = value;
                    if (Enabled && _toggled)
                    {
                        UpdateImages();
                    }
                }
            }
        }

        public Image ToggledDownImage
        {
            get
            {
                return _toggledDownImage;
            }
            set
            {
                if (_toggledDownImage != value)
                {
                    _toggledDownImage = value;
                    if (Enabled && _toggled)
                    {
                        UpdateImages();
                    }
                }
            }
        }

        public Image ToggledDisabledImage
        {
            get
            {
                return _toggledDisabledImage;
            }
            set
            {
                if (_toggledDisabledImage != value)
                {
                    _toggledDisabledImage = value;
                    if (!Enabled && _toggled)
                    {
                        UpdateImages();
                    }
                }
            }
        }

        public bool Toggled
        {
            get
            {
                return _toggled;
            }
            set
            {
                if (value != _toggled)
                {
                    _toggled = value;
                    UpdateImages();
                }
            }
        }

        /// <summary>
        /// This property hides the base Enabled rather than overriding it. Only code that sets it
        /// through an ArcToggleButton reference gets the images swapped; setting Enabled through a
        /// Control reference changes the state without calling UpdateImages.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // Setting the same value is ignored, so images are swapped and repainted only on a
                // real change.
                if (value != base.Enabled)
                {
                    base.Enabled = value;
                    UpdateImages();
                }
            }
        }
        #endregion

        /// <summary>
        /// Picks the images from the two flags; for example, Enabled false and Toggled true gives
        /// the toggled disabled image. A disabled button gets the same image as its up and down
        /// image, so a press shows no change.
        /// </summary>
        private void UpdateImages()
        {
            if (Enabled)
            {
                if (_toggled)
                {
                    base.UpImage = _toggledUpImage;
                    base.DownImage = _toggledDownImage;
                }
                else
                {
                    base.UpImage = _upImage;
                    base.DownImage = _downImage;
                }
            }
            else
            {
                if (_toggled)
                {
                    base.UpImage = _toggledDisabledImage;
                    base.DownImage = _toggledDisabledImage;
                }
                else
                {
                    base.UpImage = _disabledImage;
                    base.DownImage = _disabledImage;
                }
            }
            Invalidate();
        }
        
        #region Dispose pattern
        /// <summary>
        /// Dispose implementation
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The dispose pattern dispose method
        /// </summary>
        /// <param name="disposing">true if the object is to be disposed, false if it is
        /// disposed by the Garbage Collector</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!IsDisposed)
                {
                } 
                base.Dispose(disposing);
            }
            catch(Exception ex)
            {
				// Any exception from disposal is traced here and not rethrown, also when the
				// finalizer calls Dispose(false).
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", ex);
            }
        }
        #endregion

        #region MouseEvents

        protected override void OnMouseDown(MouseEventArgs me)
        {
            // The base button handles the press first, then subscribers of this class's event are
            // called with the same arguments.
            base.OnMouseDown(me);

            // With no subscribers the event is null, and the press ends after the base handling.
            if (MouseDown != null)
            {
                MouseDown(this, me);
            }
        }

        protected override void OnMouseUp(MouseEventArgs me)
        {
            base.OnMouseUp(me);

            if (MouseUp != null)
            {
                MouseUp(this, me);
            }
        }

        #endregion
    }
}
