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
        /// Optional figure for the party leader; it stands on PartyFormation.skipperPoint.
        /// </summary>
        public Transform skipper;
        public float stepSeconds = 0.1f;

        public List<TrackingCharacter> characters { get; } = new();
        public RegionCell currentCell { get; private set; }

        private void Update()
        {
            AdoptLateCharacters();
        }

        /// <summary>
        /// Null is ignored: a companion whose character is still loading is adopted in Update
        /// once it exists.
        /// </summary>
        public void AddCharacter(TrackingCharacter character)
        {
            if (character == null || characters.Contains(character)) return;

            character.party = this;
            character.transform.SetParent(transform, false);
            characters.Add(character);

            if (currentCell != null)
            {
                character.transform.localPosition = GetFormationOffset(characters.Count - 1, currentCell.GetPartyFormation());
                if (character.companion != null) character.companion.coords = currentCell.coords;
            }
        }

        /// <summary>
        /// Puts the party on the cell and everyone on the cell's formation points (the cell
        /// centre when its object has no PartyFormation).
        /// </summary>
        public void GetIntoFormation(RegionCell cell)
        {
            if (cell == null) return;
            currentCell = cell;

            var view = GetView();
            if (view != null) transform.localPosition = view.CoordsToWorld(cell.coords);

            var formation = cell.GetPartyFormation();
            if (skipper != null)
            {
                skipper.localPosition = formation != null ? (Vector3)formation.skipperPoint : Vector3.zero;
            }

            for (int i = 0; i < characters.Count; i++)
            {
                if (characters[i] == null) continue;
                characters[i].transform.localPosition = GetFormationOffset(i, formation);
            }

            SyncCompanionCoords(cell);
        }

        /// <summary>
        /// Walks the whole party along the path, one cell per step. A null path does nothing.
        /// </summary>
        public async Task TravelToPosition(List<RegionCell> path, string moveSound)
        {
            if (path == null || path.Count == 0) return;

            var view = GetView();
            // Everyone walks bunched on the cell centre.
            if (skipper != null) skipper.localPosition = Vector3.zero;
            foreach (var character in characters)
            {
                if (character != null) character.transform.localPosition = Vector3.zero;
            }

            int start = path[0] == currentCell ? 1 : 0;
            for (int i = start; i < path.Count; i++)
            {
                await Await.Seconds(stepSeconds);

                if (view != null)
                {
                    Vector3 target = view.CoordsToWorld(path[i].coords);
                    if (target.x != transform.localPosition.x) SetFacing(target.x > transform.localPosition.x);
                    transform.localPosition = target;
                }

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
            if (who == null || path == null || path.Count == 0) return;

            // The first cell is where the character already stands, unless it is the only one.
            int start = path.Count > 1 ? 1 : 0;
            for (int i = start; i < path.Count; i++)
            {
                await Await.Seconds(stepSeconds);
                if (who == null) return;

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
                if (character != null) character.SetFacing(faceRight);
            }
        }

        /// <summary>
        /// Companions stand where the party stands (for their own paths), including any whose
        /// character has not loaded yet.
        /// </summary>
        private void SyncCompanionCoords(RegionCell cell)
        {
            foreach (var character in characters)
            {
                if (character != null && character.companion != null) character.companion.coords = cell.coords;
            }

            var rvc = RegionViewController.I;
            if (rvc != null && rvc.chosenCompanions != null)
            {
                foreach (var companion in rvc.chosenCompanions)
                {
                    if (companion != null) companion.coords = cell.coords;
                }
            }
        }

        private void AdoptLateCharacters()
        {
            var rvc = RegionViewController.I;
            if (rvc == null || rvc.chosenCompanions == null || currentCell == null) return;

            foreach (var companion in rvc.chosenCompanions)
            {
                if (companion == null) continue;
                var character = companion.character;
                if (character != null && character.party == null) AddCharacter(character);
            }
        }

        private Vector3 GetFormationOffset(int index, PartyFormation formation)
        {
            if (formation == null || formation.partyPoints == null || index < 0 || index >= formation.partyPoints.Length)
            {
                return Vector3.zero;
            }
            return formation.partyPoints[index];
        }

        private Vector3 GetFormationWorldPosition(TrackingCharacter who)
        {
            int index = characters.IndexOf(who);
            var formation = currentCell != null ? currentCell.GetPartyFormation() : null;
            return transform.TransformPoint(GetFormationOffset(index, formation));
        }

        private Vector3 GetCellWorldPosition(RegionCell cell)
        {
            var view = GetView();
            if (view == null) return transform.position;

            var cellView = view.GetViewForCell(cell);
            if (cellView != null) return cellView.transform.position;

            var local = view.CoordsToWorld(cell.coords);
            return transform.parent != null ? transform.parent.TransformPoint(local) : local;
        }

        private static RegionView GetView()
        {
            var rvc = RegionViewController.I;
            return rvc != null ? rvc.view : null;
        }
    }
}
