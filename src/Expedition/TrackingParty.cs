using System.Collections.Generic;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// The party on the map: the skipper plus the companions' tracking characters, all children
    /// of this transform. Its local position is a cell centre in map space.
    /// </summary>
    public class TrackingParty : MonoBehaviour
    {
        /// <summary>
        /// Figure for the party leader; it stands on PartyFormation.skipperPoint.
        /// </summary>
        public Transform skipper;
        public float stepSeconds = 0.1f;

        public List<TrackingCharacter> characters { get; } = new();
        public RegionCell currentCell { get; private set; }

        public void AddCharacter(TrackingCharacter character)
        {
            character.party = this;
            character.transform.SetParent(transform, false);
            characters.Add(character);

            if (currentCell != null)
            {
                character.transform.localPosition = GetFormationOffset(characters.Count - 1, currentCell.GetPartyFormation());
                character.companion.coords = currentCell.coords;
            }
        }

        /// <summary>
        /// Puts the party on the cell and everyone on the cell's formation points (the cell
        /// centre when its object has no PartyFormation).
        /// </summary>
        public void GetIntoFormation(RegionCell cell)
        {
            currentCell = cell;
            transform.localPosition = GetView().CoordsToWorld(cell.coords);

            var formation = cell.GetPartyFormation();
            skipper.localPosition = formation != null ? (Vector3)formation.skipperPoint : Vector3.zero;

            for (int i = 0; i < characters.Count; i++)
            {
                characters[i].transform.localPosition = GetFormationOffset(i, formation);
            }

            SyncCompanionCoords(cell);
        }

        /// <summary>
        /// Walks the whole party along the path, one cell per step.
        /// </summary>
        public async Task TravelToPosition(List<RegionCell> path, string moveSound)
        {
            var view = GetView();
            // Everyone walks bunched on the cell centre.
            skipper.localPosition = Vector3.zero;
            foreach (var character in characters)
            {
                character.transform.localPosition = Vector3.zero;
            }

            int start = path[0] == currentCell ? 1 : 0;
            for (int i = start; i < path.Count; i++)
            {
                await Await.Seconds(stepSeconds);

                Vector3 target = view.CoordsToWorld(path[i].coords);
                if (target.x != transform.localPosition.x) SetFacing(target.x > transform.localPosition.x);
                transform.localPosition = target;

                currentCell = path[i];
                SoundController.I.PlayOneShot(moveSound);
            }

            GetIntoFormation(path[path.Count - 1]);
        }

        /// <summary>
        /// Walks one companion along the path. With targetCellCenter it stops on the last cell's
        /// centre; otherwise it ends on its formation slot (the trip back to the party).
        /// </summary>
        public async Task TravelToPosition(TrackingCharacter who, List<RegionCell> path, string moveSound, bool targetCellCenter)
        {
            // The first cell is where the character already stands, unless it is the only one.
            int start = path.Count > 1 ? 1 : 0;
            for (int i = start; i < path.Count; i++)
            {
                await Await.Seconds(stepSeconds);

                bool isLast = i == path.Count - 1;
                Vector3 target = isLast && !targetCellCenter ? GetFormationWorldPosition(who) : GetCellWorldPosition(path[i]);
                Vector3 current = who.transform.position;
                if (target.x != current.x) who.SetFacing(target.x > current.x);
                who.transform.position = target;

                SoundController.I.PlayOneShot(moveSound);
            }
        }

        private void SetFacing(bool faceRight)
        {
            foreach (var character in characters)
            {
                character.SetFacing(faceRight);
            }
        }

        /// <summary>
        /// Companions stand where the party stands (for their own paths).
        /// </summary>
        private void SyncCompanionCoords(RegionCell cell)
        {
            foreach (var companion in RegionViewController.I.chosenCompanions)
            {
                companion.coords = cell.coords;
            }
        }

        private Vector3 GetFormationOffset(int index, PartyFormation formation)
        {
            if (formation == null || index >= formation.partyPoints.Length)
            {
                return Vector3.zero;
            }
            return formation.partyPoints[index];
        }

        private Vector3 GetFormationWorldPosition(TrackingCharacter who)
        {
            int index = characters.IndexOf(who);
            return transform.TransformPoint(GetFormationOffset(index, currentCell.GetPartyFormation()));
        }

        private Vector3 GetCellWorldPosition(RegionCell cell)
        {
            return GetView().GetViewForCell(cell).transform.position;
        }

        private static RegionView GetView() => RegionViewController.I.view;
    }
}
