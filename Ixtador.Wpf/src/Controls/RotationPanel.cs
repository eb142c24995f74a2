using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;

namespace Ixtador.Wpf.Controls
{
    /// <summary>
    /// A panel that has an immediate content, and displays rotating view of either back or front sides of given content.
    /// </summary>
    public class RotationPanel : Grid
    {
        /// <summary>
        /// Defaults to true, and the change callback only starts a rotation when the value actually
        /// flips, so setting it again in the constructor does not animate.
        /// </summary>
        public static readonly DependencyProperty IsFrontViewShowingProperty = DependencyProperty.Register(
            "IsFrontViewShowing", typeof(bool), typeof(RotationPanel), new PropertyMetadata(true, OnIsFrontViewShowingChanged));

        /// <summary>
        /// Front and back content live inside host borders; swapping them never rebuilds the 3D
        /// scene, because the visual brushes point at the hosts, not at the content.
        /// </summary>
        public UIElement FrontView { get { return frontHost.Child; } set { frontHost.Child = value; } }
        public UIElement BackView { get { return backHost.Child; } set { backHost.Child = value; } }

        public bool IsFrontViewShowing
        {
            get { return (bool)GetValue(IsFrontViewShowingProperty); }
            set { SetValue(IsFrontViewShowingProperty, value); }
        }

        /// <summary>
        /// Names registered here are what the storyboards resolve "camera" and "rotate" against, so
        /// the name scope must exist before RegisterName and before any storyboard begins on this
        /// panel.
        /// </summary>
        public RotationPanel()
        {
            NameScope.SetNameScope(this, new NameScope());
            frontHost = new Border
            {
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent
            };

            var frontElementWrapper = new Border
            {
                BorderThickness = new Thickness(0),
                Child = frontHost,
            };

            backHost = new Border
            {
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
            };
            //when the view is not rotating, the back element remains hidden. 
            //However, during rotation we manually display this element at a certain moment
            //in the timeline, so to avoid artifacts, we hide the element initially 
            //until rotation starts.
            var backElementWrapper = new Border
            {
                BorderThickness = new Thickness(0),
                Visibility = Visibility.Hidden,
                Opacity = 0,
                Child = backHost,
            };
            PerspectiveCamera camera;
            AxisAngleRotation3D rotate;
            // The camera and rotation are handed out so they can be registered by name; the
            // storyboards target them by name rather than by direct reference.
            var viewPort3D = CreateViewport(frontHost, backHost, out camera, out rotate);

            RegisterName("rotate", rotate);
            RegisterName("camera", camera);

            // Front-to-back turns the quad from 0 to 180 degrees, and back-to-front continues from
            // 180 to 360, which lands visually on the starting orientation.
            frontWrapperStoryboard = CreateStoryBoard(backElementWrapper, frontElementWrapper, viewPort3D, rotateFrom: 0, rotateTo: 180);
            backWrapperStoryboard = CreateStoryBoard(frontElementWrapper, backElementWrapper, viewPort3D, rotateFrom: 180, rotateTo: 360);

            //UIElement content mucking converts to 3d-space when projected to 2d.
            //So we must set Width and Height to NaN
            Width = double.NaN;
            Height = double.NaN;

            //Viewport3D is 0x0 in the view, it's just used for projecting visual brushes.
            Children.Add(viewPort3D);

            //for some reason WPF doesn't update the viewport maps if the element they point to,
            //is a child of the viewport itself. We put the elements as positional siblings of 
            //the viewport, but still hidden. Otherwise, the rotation animation would not show
            //the visual brushes properly, as though they were clipped.
            Children.Add(frontElementWrapper);
            Children.Add(backElementWrapper);

            // Both storyboards are built before this assignment; the callback does not run here
            // because the value equals the default.
            IsFrontViewShowing = true;
        }

        static Viewport3D CreateViewport(
            Border frontHost, Border backHost,
            out PerspectiveCamera camera,
            out AxisAngleRotation3D rotate)
        {
            var viewPort3D = new Viewport3D()
            {
                Visibility = Visibility.Hidden,
            };

            // At distance 0.5 with a 90 degree field of view, the visible half-width is 0.5 *
            // tan(45) = 0.5, so the unit quad from -0.5 to 0.5 exactly fills the view.
            camera = new PerspectiveCamera()
            {
                Position = new Point3D(0, 0, 0.5),
                LookDirection = new Vector3D(0, 0, -1),
                FieldOfView = 90
            };
            viewPort3D.Camera = camera;

            viewPort3D.Children.Add(CreateLightingModel());
            viewPort3D.Children.Add(CreateGeometryModel(frontHost, backHost, out rotate));

            return viewPort3D;
        }

        static ModelVisual3D CreateLightingModel()
        {
            var lightGroup = new Model3DGroup();
            // The directional light shines straight at the quad along the camera axis, and the
            // ambient light keeps the face lit when it turns edge-on during rotation.
            lightGroup.Children.Add(new DirectionalLight(Color.FromRgb(0x40, 0x40, 0x40), new Vector3D(0, 0, -1)));
            lightGroup.Children.Add(new AmbientLight(Color.FromRgb(0xb0, 0xb0, 0xb0)));

            return new ModelVisual3D() { Content = lightGroup };
        }

        static ModelVisual3D CreateGeometryModel(
            Visual frontHost, Visual backHost,
            out AxisAngleRotation3D rotate)
        {
            var geometry = new GeometryModel3D();
            var mesh = new MeshGeometry3D();

            // Two triangles, 0-1-2 and 2-3-0, make a square; their winding decides which face
            // shows Material and which shows BackMaterial.
            foreach (var index in new[] { 0, 1, 2, 2, 3, 0 })
            {
                mesh.TriangleIndices.Add(index);
            }

            // Texture y runs downward, so bottom corners get v = 1 and top corners v = 0, keeping
            // the brush upright.
            mesh.TextureCoordinates.Add(new Point(0, 1));
            mesh.TextureCoordinates.Add(new Point(1, 1));
            mesh.TextureCoordinates.Add(new Point(1, 0));
            mesh.TextureCoordinates.Add(new Point(0, 0));

            mesh.Positions.Add(new Point3D(-0.5, -0.5, 0));
            mesh.Positions.Add(new Point3D(0.5, -0.5, 0));
            mesh.Positions.Add(new Point3D(0.5, 0.5, 0));
            mesh.Positions.Add(new Point3D(-0.5, 0.5, 0));

            geometry.Geometry = mesh;
            //for some reason WPF requires materials to be set even
            //though we apply different materials for frontside and backside
            geometry.Material = new DiffuseMaterial(new VisualBrush(frontHost));
            // The back face is seen mirrored once rotated 180 degrees, so the brush is flipped
            // horizontally about its centre to read correctly.
            var backBrush = new VisualBrush(backHost)
            {
                RelativeTransform = new ScaleTransform() { ScaleX = -1, CenterX = 0.5 }
            };

            geometry.BackMaterial = new DiffuseMaterial(backBrush);

            // Only the direction of the axis matters, so (0, 3, 0) rotates about the vertical axis
            // just as (0, 1, 0) would.
            rotate = new AxisAngleRotation3D(new Vector3D(0, 3, 0), 0);
            var transform = new RotateTransform3D(rotate);

            geometry.Transform = transform;
            return new ModelVisual3D() { Content = geometry };
        }

        /// <summary>
        /// Timeline: the front fades within 0.05 s, the quad turns from 0.05 s to 1.05 s while the
        /// camera pulls back to 1.1 and returns, the new side is visible from 1.0 s and fades in
        /// from 1.05 s to 1.1 s, when the viewport is hidden again.
        /// </summary>
        static Storyboard CreateStoryBoard(
            Border backElement, Border frontElement, Viewport3D vp3D,
            double rotateFrom, double rotateTo)
        {
            //it's important to not re-use Timelines etc. so we mustn't declare 
            //a single storyboard for both directions instead
            var storyboard = new Storyboard()
            {
                Children =
                {
                    // The Viewport is explicitly hidden and made visible
                    // because only one of the two front/back models must be visible at any time
                    // (not both at the same time)
                    CreateVp3DTimeline(vp3D),
                }
            };

            var backVisibility = new ObjectAnimationUsingKeyFrames();
            backVisibility.KeyFrames.Add(new DiscreteObjectKeyFrame(
                Visibility.Visible,
                KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.0))));
            Storyboard.SetTarget(backVisibility, backElement);
            Storyboard.SetTargetProperty(backVisibility, new PropertyPath("Visibility"));
            storyboard.Children.Add(backVisibility);

            var frontVisibility = new ObjectAnimationUsingKeyFrames();
            frontVisibility.KeyFrames.Add(new DiscreteObjectKeyFrame(
                Visibility.Hidden,
                KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.05))));
            Storyboard.SetTarget(frontVisibility, frontElement);
            Storyboard.SetTargetProperty(frontVisibility, new PropertyPath("Visibility"));
            storyboard.Children.Add(frontVisibility);

            var frontOpacity = new DoubleAnimation()
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.05)),
                To = 0,
            };
            Storyboard.SetTarget(frontOpacity, frontElement);
            Storyboard.SetTargetProperty(frontOpacity, new PropertyPath("Opacity"));
            storyboard.Children.Add(frontOpacity);

            var backOpacity = new DoubleAnimation()
            {
                BeginTime = TimeSpan.FromSeconds(1.05),
                Duration = new Duration(TimeSpan.FromSeconds(0.05)),
                To = 1,
            };
            Storyboard.SetTarget(backOpacity, backElement);
            Storyboard.SetTargetProperty(backOpacity, new PropertyPath("Opacity"));
            storyboard.Children.Add(backOpacity);

            // With AutoReverse the camera moves out over 0.5 s and back over 0.5 s, finishing at
            // 1.05 s together with the rotation.
            var cameraAnimation = new Point3DAnimation()
            {
                To = new Point3D(0, 0, 1.1),
                From = new Point3D(0, 0, 0.5),
                BeginTime = TimeSpan.FromSeconds(0.05),
                Duration = new Duration(TimeSpan.FromSeconds(0.5)),
                AutoReverse = true,
                DecelerationRatio = 0.3,
            };
            Storyboard.SetTargetName(cameraAnimation, "camera");
            Storyboard.SetTargetProperty(cameraAnimation, new PropertyPath(PerspectiveCamera.PositionProperty));
            storyboard.Children.Add(cameraAnimation);

            var rotateAnimation = new DoubleAnimation()
            {
                BeginTime = TimeSpan.FromSeconds(0.05),
                Duration = new Duration(TimeSpan.FromSeconds(1)),
                From = rotateFrom,
                To = rotateTo,
                AccelerationRatio = 0.3,
                DecelerationRatio = 0.3,
            };
            Storyboard.SetTargetName(rotateAnimation, "rotate");
            Storyboard.SetTargetProperty(rotateAnimation, new PropertyPath(AxisAngleRotation3D.AngleProperty));
            storyboard.Children.Add(rotateAnimation);

            return storyboard;
        }

        /// <summary>
        /// The viewport is shown only while the storyboard runs, from 0 s to 1.1 s, so outside
        /// rotation only the flat 2D wrappers display.
        /// </summary>
        static Timeline CreateVp3DTimeline(Viewport3D vp3D)
        {
            var timeline = new ObjectAnimationUsingKeyFrames()
            {
                KeyFrames =
                {
                    new DiscreteObjectKeyFrame(
                        Visibility.Visible,
                        KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))),
                    new DiscreteObjectKeyFrame(
                        Visibility.Hidden,
                        KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.1))),
                }
            };
            Storyboard.SetTarget(timeline, vp3D);
            Storyboard.SetTargetProperty(timeline, new PropertyPath("Visibility"));
            return timeline;
        }

        static void OnIsFrontViewShowingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            if (!(d is RotationPanel panel))
            {
                return;
            }

            // Leaving the front view plays the forward storyboard; leaving the back view plays the
            // return one. Beginning a storyboard replaces the one that was running on the same
            // properties.
            var storyBoard = (bool)e.OldValue ? panel.frontWrapperStoryboard : panel.backWrapperStoryboard;
            // Begin is passed the panel so the target names resolve in the panel's name scope.
            storyBoard.Begin(panel);
        }

        readonly Storyboard frontWrapperStoryboard;
        readonly Border frontHost;
        readonly Storyboard backWrapperStoryboard;
        readonly Border backHost;
    }
}
