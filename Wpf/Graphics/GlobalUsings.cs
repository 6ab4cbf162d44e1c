// The namespaces and the WPF type names that the files of this project without using lines of their
// own rely on. (Media* names the WPF types beside the One ones.)
global using OBBEBEX.One.Geometry;
global using System.Windows.Data;
global using System.Windows.Input;
global using Brush = System.Windows.Media.Brush;
global using DependencyProperty = System.Windows.DependencyProperty;
global using DiffuseMaterial = System.Windows.Media.Media3D.DiffuseMaterial;
global using GeneralTransform3D = System.Windows.Media.Media3D.GeneralTransform3D;
global using MaterialGroup = System.Windows.Media.Media3D.MaterialGroup;
global using MediaColor = System.Windows.Media.Color;
global using MediaMatrix3D = System.Windows.Media.Media3D.Matrix3D;
global using MediaPoint = System.Windows.Point;
global using MediaPoint3D = System.Windows.Media.Media3D.Point3D;
global using MediaRect3D = System.Windows.Media.Media3D.Rect3D;
global using MediaVector3D = System.Windows.Media.Media3D.Vector3D;
global using Model3D = System.Windows.Media.Media3D.Model3D;
global using Model3DGroup = System.Windows.Media.Media3D.Model3DGroup;
global using Point3DCollection = System.Windows.Media.Media3D.Point3DCollection;
global using PointCollection = System.Windows.Media.PointCollection;
global using SolidColorBrush = System.Windows.Media.SolidColorBrush;
global using Transform3D = System.Windows.Media.Media3D.Transform3D;
global using Transform3DGroup = System.Windows.Media.Media3D.Transform3DGroup;
global using UIElement = System.Windows.UIElement;
global using Vector3DCollection = System.Windows.Media.Media3D.Vector3DCollection;
