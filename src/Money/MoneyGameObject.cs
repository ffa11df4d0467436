/*
 * Lets a note or coin be dragged across the UI and moves it between two holders, a drop zone and a
 * wallet, by testing its on-screen box against theirs. Initialize must run before any drag,
 * because it supplies the canvas, the holders and their rects, while Awake only caches this
 * object's RectTransform. A drag lifts the object onto the canvas and out of whichever holder it
 * overlaps, and tints the zone while the object is over it. On release the object goes to the zone
 * first, else to the wallet.
 */
using AldaRio.Audio;
using System.Diagnostics.Tracing;
using UnityEngine;
using UnityEngine.EventSystems;



namespace Money
{
    /// <summary>
    /// A draggable note or coin; it leaves the wallet or zone when picked up and, when dropped,
    /// joins the zone if it overlaps it, else the wallet if it overlaps that.
    /// </summary>
    public class MoneyGameObject : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        RectTransform rectTransform;
        RectTransform zoneRectTransform;
        RectTransform walletRectTransform;
        Canvas canvas;

        [SerializeField] MoneyDenomination moneyDenomination;
        public MoneyDenomination MoneyDenomination => moneyDenomination;

        MoneyDropZone dropZone;
        Wallet wallet;

        bool isHighlighted = false;

        public void Initialize(Canvas canvas, Transform parent, Wallet wallet, MoneyDropZone moneyDropZone)
        {
            this.canvas = canvas;
            transform.SetParent(parent);
            dropZone = moneyDropZone;
            this.wallet = wallet;
            zoneRectTransform = dropZone.DropZoneRect;
            walletRectTransform = this.wallet.RectTransform;
        }

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Reparenting to the canvas and moving to the last sibling draws the object above
            // everything else while it is dragged.
            transform.SetParent(canvas.transform);
            transform.SetAsLastSibling();

            isHighlighted = false;

            // The two checks are independent, so an object overlapping both holders is removed
            // from both. A holder that does not contain the object ignores the call.
            if (AreRectsOverlapping(rectTransform, zoneRectTransform))
            {
                dropZone.RemoveMoney(this);
            }

            if (AreRectsOverlapping(rectTransform, walletRectTransform))
            {
                wallet.RemoveMoney(this);
            }

            AudioManager.PlayAudio(AudioTag.PICK);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // The pointer delta is in screen pixels, and dividing by the canvas scale factor
            // converts it to canvas units. A 20-pixel move at scale 2 shifts the object by 10.
            rectTransform.anchoredPosition += eventData.delta / canvas.scaleFactor;
            DropZoneCheckOnDrag();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (dropZone != null && isHighlighted)
            {
                dropZone.HighlightZone(false);
                isHighlighted = false;
            }

            // The zone wins when both holders overlap. If neither does, the object stays on the
            // canvas where it was dropped and belongs to no holder.
            if (AreRectsOverlapping(rectTransform, zoneRectTransform))
            {
                dropZone.AddMoney(this);
            }
            else if (AreRectsOverlapping(rectTransform, walletRectTransform))
            {
                wallet.AddMoney(this);
            }
            AudioManager.PlayAudio(AudioTag.PICK);
        }

        void DropZoneCheckOnDrag()
        {
            if (dropZone == null)
                return;

            if (AreRectsOverlapping(rectTransform, zoneRectTransform))
            {
                dropZone.HighlightZone(true);
                isHighlighted = true;
            }
            else
            {
                dropZone.HighlightZone(false);
                isHighlighted = false;
            }
        }

        public bool AreRectsOverlapping(RectTransform rect1, RectTransform rect2)
        {
            // Get world-space corners
            Vector3[] corners1 = new Vector3[4];
            Vector3[] corners2 = new Vector3[4];

            rect1.GetWorldCorners(corners1);
            rect2.GetWorldCorners(corners2);

            // Corners 0 and 2 are opposite corners, and Min and Max give the box bounds whatever
            // order they come in.
            float rect1MinX = Mathf.Min(corners1[0].x, corners1[2].x);
            float rect1MaxX = Mathf.Max(corners1[0].x, corners1[2].x);
            float rect1MinY = Mathf.Min(corners1[0].y, corners1[2].y);
            float rect1MaxY = Mathf.Max(corners1[0].y, corners1[2].y);

            float rect2MinX = Mathf.Min(corners2[0].x, corners2[2].x);
            float rect2MaxX = Mathf.Max(corners2[0].x, corners2[2].x);
            float rect2MinY = Mathf.Min(corners2[0].y, corners2[2].y);
            float rect2MaxY = Mathf.Max(corners2[0].y, corners2[2].y);

            // The tests are strict, so edges that only touch count as overlapping: a box ending at
            // x 10 overlaps one starting at x 10.
            return !(rect1MaxX < rect2MinX ||
                     rect2MaxX < rect1MinX ||
                     rect1MaxY < rect2MinY ||
                     rect2MaxY < rect1MinY);
        }


    }
}
