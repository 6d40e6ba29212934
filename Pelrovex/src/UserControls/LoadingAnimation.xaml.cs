/*
 * Code-behind for a spinner that places eight ellipses evenly around a circle inside the control.
 * Width and Height changes come in through the dependency-property override and are copied into
 * SpinnerWidth and SpinnerHeight. Once both are positive, all eight positions are recomputed and
 * exposed as bindable properties. One OnPropertyChanged overload handles WPF dependency-property
 * changes. The other raises INotifyPropertyChanged for bindings.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Pelrovex.UserControls
{
    /// <summary>
    ///     Interaction logic for LoadingAnimation.xaml
    /// </summary>
    public partial class LoadingAnimation : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// These are backing fields for the eight compass points, at 45-degree steps starting from
        /// north.
        /// </summary>
        private EllipseStartPosition _ellipseN;
        private EllipseStartPosition _ellipseNe;
        private EllipseStartPosition _ellipseE;
        private EllipseStartPosition _ellipseSe;
        private EllipseStartPosition _ellipseS;
        private EllipseStartPosition _ellipseSw;
        private EllipseStartPosition _ellipseW;
        private EllipseStartPosition _ellipseNw;

        /// <summary>
        /// Setting this only raises a notification. The positions take the new size at the next
        /// dependency-property change.
        /// </summary>
        public int EllipseSize {
            get => _ellipseSize;
            set {
                _ellipseSize = value;
                OnPropertyChanged(nameof(EllipseSize));
            }
        }

        public int SpinnerHeight {
            get => _spinnerHeight;
            set {
                _spinnerHeight = value;
                OnPropertyChanged(nameof(SpinnerHeight));
            }
        }

        public int SpinnerWidth {
            get => _spinnerWidth;
            set {
                _spinnerWidth = value;
                OnPropertyChanged(nameof(SpinnerWidth));
            }
        }

        /// <summary>
        /// The setters are private, and InitialSetup is the only code here that assigns them.
        /// </summary>
        public EllipseStartPosition EllipseN {
            get => _ellipseN;
            private set {
                _ellipseN = value;
                OnPropertyChanged(nameof(EllipseN));
            }
        }

        public EllipseStartPosition EllipseNE {
            get => _ellipseNe;
            private set {
                _ellipseNe = value;
                OnPropertyChanged(nameof(EllipseNE));
            }
        }

        public EllipseStartPosition EllipseE {
            get => _ellipseE;
            private set {
                _ellipseE = value;
                OnPropertyChanged(nameof(EllipseE));
            }
        }

        public EllipseStartPosition EllipseSE {
            get => _ellipseSe;
            private set {
                _ellipseSe = value;
                OnPropertyChanged(nameof(EllipseSE));
            }
        }

        public EllipseStartPosition EllipseS {
            get => _ellipseS;
            private set {
                _ellipseS = value;
                OnPropertyChanged(nameof(EllipseS));
            }
        }

        public EllipseStartPosition EllipseSW {
            get => _ellipseSw;
            private set {
                _ellipseSw = value;
                OnPropertyChanged(nameof(EllipseSW));
            }
        }

        public EllipseStartPosition EllipseW {
            get => _ellipseW;
            private set {
                _ellipseW = value;
                OnPropertyChanged(nameof(EllipseW));
            }
        }

        public EllipseStartPosition EllipseNW {
            get => _ellipseNw;
            private set {
                _ellipseNw = value;
                OnPropertyChanged(nameof(EllipseNW));
            }
        }

        /// <summary>
        /// With the defaults (16 by 16, ellipse 8), the centre is (8,8) and the radius is 8 - 4 =
        /// 4. So EllipseN gets Left 4, Top 0, and EllipseE gets Left 8, Top 4.
        /// </summary>
        private int _ellipseSize = 8;
        private int _spinnerHeight = 16;
        private int _spinnerWidth = 16;

        /// <summary>
        ///     Construct the User Control
        /// </summary>
        public LoadingAnimation()
        {
            InitializeComponent();
        }

        private void InitialSetup() {
            var middleX = (float)(SpinnerWidth / 2.0);
            var middleY = (float)(SpinnerHeight / 2.0);
            // The radius is half the shorter side less half the ellipse, so the ellipses touch the
            // edge. EllipseSize / 2 is integer division, so a size of 7 takes off 3.
            var yRadius = Math.Min(SpinnerHeight, SpinnerWidth) / 2f - EllipseSize / 2;

            // Cos and sin of 45 degrees are both about 0.7071. With radius 4, the NE centre is
            // about (10.83, 5.17).
            var cosAngle = (float)(Math.Cos(Math.PI / 4));
            var sinAngle = (float)(Math.Sin(Math.PI / 4));

            EllipseN = NewPos(middleX, middleY - yRadius);
            EllipseNE = NewPos(middleX + yRadius * cosAngle, middleY - yRadius * sinAngle);
            EllipseE = NewPos(middleX + yRadius, middleY);
            EllipseSE = NewPos(middleX + yRadius * cosAngle, middleY + yRadius * sinAngle);
            EllipseS = NewPos(middleX, middleY + yRadius);
            EllipseSW = NewPos(middleX - yRadius * cosAngle, middleY + yRadius * sinAngle);
            EllipseW = NewPos(middleX - yRadius, middleY);
            EllipseNW = NewPos(middleX - yRadius * cosAngle, middleY - yRadius * sinAngle);
        }

        /// <summary>
        /// Turns an ellipse centre into its top-left corner by taking away half of EllipseSize
        /// (integer division).
        /// </summary>
        private EllipseStartPosition NewPos(float left, float top) {
            return new EllipseStartPosition {
                Left = left - EllipseSize / 2,
                Top = top - EllipseSize / 2
            };
        }

        /// <summary>
        /// WPF calls this for every dependency property, and only Height and Width are copied.
        /// Convert.ToInt32 rounds a double to even at .5, so 16.5 becomes 16 and 17.5 becomes 18.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            switch (e.Property.Name) {
                case "Height":
                    SpinnerHeight = Convert.ToInt32(e.NewValue);
                    break;
                case "Width":
                    SpinnerWidth = Convert.ToInt32(e.NewValue);
                    break;
            }

            // The layout is recomputed on every dependency-property change once both sizes are
            // positive. While either is zero or negative, the positions keep their last values.
            if (SpinnerHeight > 0 && SpinnerWidth > 0) InitialSetup();
            // Base handling runs after the recompute, so the normal WPF processing of the change
            // is kept.
            base.OnPropertyChanged(e);
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the name when none is given, but every setter above passes
        /// nameof explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
