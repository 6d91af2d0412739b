using System.Windows.Forms;

namespace PELDEBEX.Client.Map.IProvider
{
    /// <summary>
    /// A map that the client shows: its control, and the stops and route drawn on it.
    /// </summary>
    public interface IMapProvider
    {
        string Name { get; }

        bool IsMapLoaded { get; }

        Control Ctrl { get; }

        void ShowTraffic();

        bool AddLocation(Location location);

        void RemoveLocation(int index);

        void Print();

        void ShowRoute(Location[] locations);

        void ClearRoute();

        void CenterLocation(Location location);

        void Close();

        bool MoveUp(int index);

        bool MoveDown(int index);
    }
}
