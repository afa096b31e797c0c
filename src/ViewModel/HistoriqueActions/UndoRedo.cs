using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WeldaTix.Model;
using WeldaTix.ViewModel.Releve.FormesViewModel;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.StreamingViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;

namespace WeldaTix.ViewModel.HistoriqueActions;

/// <summary>
/// Undo/redo history of the shapes of one window (IR image, video or stream). Entries are pushed
/// after an insert or a delete, and at drag start with the geometry from before a move or resize.
/// A new entry clears the redo side. Replaying an entry goes through the shape canvas without
/// recording anything; a move or resize swaps the recorded geometry with the current one, so the
/// same entry serves the way back.
/// </summary>
internal class UndoRedo : IUndoRedo
{
    private readonly Stack<ChangeRepresentationObject> _undo = new Stack<ChangeRepresentationObject>();
    private readonly Stack<ChangeRepresentationObject> _redo = new Stack<ChangeRepresentationObject>();

    private readonly ImageIRViewModel _imageIR;
    private readonly VideoIRViewModel _videoIR;
    private readonly StreamingPlayerViewModel _streaming;

    public UndoRedo(ImageIRViewModel imageIR)
    {
        _imageIR = imageIR;
    }

    public UndoRedo(VideoIRViewModel videoIR)
    {
        _videoIR = videoIR;
    }

    public UndoRedo(StreamingPlayerViewModel streaming)
    {
        _streaming = streaming;
    }

    public void Undo(int level)
    {
        for (int i = 0; i < level && _undo.Count > 0; i++)
        {
            ChangeRepresentationObject action = _undo.Pop();
            Rejouer(action, true);
            _redo.Push(action);
        }
    }

    public void Redo(int level)
    {
        for (int i = 0; i < level && _redo.Count > 0; i++)
        {
            ChangeRepresentationObject action = _redo.Pop();
            Rejouer(action, false);
            _undo.Push(action);
        }
    }

    public void InsertObjectforUndoRedo(ChangeRepresentationObject dataobject)
    {
        _undo.Push(dataobject);
        _redo.Clear();
    }

    /// <summary>
    /// Drops the entry just pushed, when a drag ended without moving the shape.
    /// </summary>
    public void RemoveLastInsertObject()
    {
        if (_undo.Count > 0)
        {
            _undo.Pop();
        }
    }

    public bool IsUndoPossible()
    {
        return _undo.Count > 0;
    }

    public bool IsRedoPossible()
    {
        return _redo.Count > 0;
    }

    private void Rejouer(ChangeRepresentationObject action, bool annuler)
    {
        switch (action.Action)
        {
            case ActionType.Insert:
                if (annuler) Supprimer(action.Forme); else Ouvrir(action.Forme);
                break;
            case ActionType.Delete:
                if (annuler) Ouvrir(action.Forme); else Supprimer(action.Forme);
                break;
            default:
                EchangerGeometrie(action);
                MettreAJour();
                break;
        }
    }

    private void Supprimer(FormeViewModel forme)
    {
        if (_imageIR != null) _imageIR.FormeCanvasViewModel.DeleteOne(forme, false);
        else if (_videoIR != null) _videoIR.FormeCanvasViewModel.DeleteOneVideo(forme, false);
        else _streaming.FormeCanvasViewModel.DeleteOneStreaming(forme, false);
    }

    private void Ouvrir(FormeViewModel forme)
    {
        if (_imageIR != null) _imageIR.FormeCanvasViewModel.OpenOne(forme);
        else if (_videoIR != null) _videoIR.FormeCanvasViewModel.OpenOneVideo(forme);
        else _streaming.FormeCanvasViewModel.OpenOneStreaming(forme);
        MettreAJour();
    }

    private void MettreAJour()
    {
        if (_imageIR != null) _imageIR.MAJTemperaturesActuelles();
        else if (_videoIR != null) _videoIR.MAJTemperaturesActuelles();
        else _streaming.MiseAJoursDeTout();
    }

    /// <summary>
    /// Puts the recorded geometry on the shape and keeps the current one in the entry. Handles
    /// follow the shape by the same offset, as the move thumbs place them.
    /// </summary>
    private static void EchangerGeometrie(ChangeRepresentationObject action)
    {
        switch (action)
        {
            case ChangeRepresentationRectangleEllipse surface:
            {
                FrameworkElement vue = surface.Forme.FormeVue;
                Point coin = surface.PointTopLeft;
                double largeur = surface.Width, hauteur = surface.Height;
                surface.PointTopLeft = new Point(Canvas.GetLeft(vue), Canvas.GetTop(vue));
                surface.Width = vue.Width;
                surface.Height = vue.Height;
                Canvas.SetLeft(vue, coin.X);
                Canvas.SetTop(vue, coin.Y);
                vue.Width = largeur;
                vue.Height = hauteur;
                if (surface.Forme is EllipseViewModel ellipse) ellipse.EllipsePointTopLeft = coin;
                if (surface.Forme is RectangleViewModel rectangle) rectangle.RectanglePointTopLeft = coin;
                break;
            }
            case ChangeRepresentationPolylignePolygone ligne:
            {
                ObservableCollection<Point> points = ligne.Forme is PolygoneViewModel polygone ? polygone.PolygonePoints : ((PolylineViewModel)ligne.Forme).PolylinePoints;
                var actuels = new ObservableCollection<Point>(points);
                List<FrameworkElement> poignees = ligne.Forme.FormeVue switch
                {
                    PolylineContentControlView v => v.ListePointControl.Cast<FrameworkElement>().ToList(),
                    PolyligneVideoContentControlView v => v.ListePointControl.Cast<FrameworkElement>().ToList(),
                    PolygoneContentControlView v => v.ListePointControl.Cast<FrameworkElement>().ToList(),
                    PolygoneVideoContentControlView v => v.ListePointControl.Cast<FrameworkElement>().ToList(),
                    _ => new List<FrameworkElement>()
                };
                for (int i = 0; i < points.Count && i < ligne.ListePoints.Count; i++)
                {
                    Vector decalage = ligne.ListePoints[i] - points[i];
                    points[i] = ligne.ListePoints[i];
                    if (i < poignees.Count)
                    {
                        Thickness marge = poignees[i].Margin;
                        poignees[i].Margin = new Thickness(marge.Left + decalage.X, marge.Top + decalage.Y, 0, 0);
                    }
                }
                ligne.ListePoints = actuels;
                if (ligne.Forme is PolylineViewModel polyligne)
                {
                    foreach (VernierViewModel vernier in polyligne.VernierViewModels)
                    {
                        Point ancien = Mesures.GetVernierPoint(vernier.P1, vernier.P2, vernier.Pourcentage);
                        vernier.P1 = points[0];
                        vernier.P2 = points[1];
                        vernier.CoordoneVernier = Mesures.GetVernierPoint(vernier.P1, vernier.P2, vernier.Pourcentage);
                        UIElement curseur = vernier.VernierVueVideo != null ? vernier.VernierVueVideo.VernierControl : vernier.VernierVue.VernierControl;
                        if (curseur != null)
                        {
                            Canvas.SetLeft(curseur, Canvas.GetLeft(curseur) + vernier.CoordoneVernier.X - ancien.X);
                            Canvas.SetTop(curseur, Canvas.GetTop(curseur) + vernier.CoordoneVernier.Y - ancien.Y);
                        }
                    }
                    polyligne.LancerCalculs();
                }
                else
                {
                    ((PolygoneViewModel)ligne.Forme).LancerCalculs();
                }
                break;
            }
            case ChangeRepresentationPoint point:
            {
                var pointVM = (PointViewModel)point.Forme;
                Point position = point.Point;
                point.Point = pointVM.Point;
                FrameworkElement poignee = pointVM.FormeVue switch
                {
                    PointContentControlView v => v.PointContentControl,
                    PointVideoContentControlView v => v.PointContentControl,
                    PointStreamingContentControlView v => v.PointContentControl,
                    _ => null
                };
                if (poignee != null)
                {
                    Canvas.SetLeft(poignee, Canvas.GetLeft(poignee) + position.X - point.Point.X);
                    Canvas.SetTop(poignee, Canvas.GetTop(poignee) + position.Y - point.Point.Y);
                }
                pointVM.Point = position;
                break;
            }
        }
    }
}
