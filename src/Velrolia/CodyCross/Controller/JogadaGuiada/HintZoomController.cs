/*
 * Each frame, sizes six flexible layout panels so they frame the rectangle of the highlighted
 * question. Left, hint and right panels split the width, and top, horizontal and bottom panels
 * split the height, in proportion to the question's position and size in canvas units. Nothing is
 * resized until SetHintPanel supplies a target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.JogadaGuiada
{
public class HintZoomController : MonoBehaviour {
    public LayoutElement TopPanel;
    public LayoutElement HorizontalPanel;
    public LayoutElement BottomPanel;

    [Space(10)]
    public LayoutElement LeftPanel;
    public LayoutElement HintPanel;
    public LayoutElement RightPanel;

    [Space(10)]
    public RectTransform HighlightedQuestion;

    private void Update() {
        if (HighlightedQuestion == null) {
            return;
        }

        float CANVAS_SCALE_FACTOR = SceneController.Current.GetCanvasScaleFactor();

        // Dividing screen pixels by the canvas scale factor gives canvas units.
        float screenWidth = (float) Screen.width / CANVAS_SCALE_FACTOR;
        float screenHeight = (float) Screen.height / CANVAS_SCALE_FACTOR;

        float highlightedQuestionWidth = HighlightedQuestion.rect.width;
        float highlightedQuestionHeight = HighlightedQuestion.rect.height;

        // The position is treated as the question's center, so half its size is subtracted, and y
        // is flipped to measure from the top. For example, with scale 2 and a 1080 px wide screen,
        // a question at x 540 px with width 200 gives a left offset of 170 and a left share of
        // 170/540.
        float leftQuestionXOffset = HighlightedQuestion.position.x / CANVAS_SCALE_FACTOR - highlightedQuestionWidth / 2;
        float topQuestionYOffset = screenHeight - HighlightedQuestion.position.y / CANVAS_SCALE_FACTOR - highlightedQuestionHeight / 2;

        LeftPanel.flexibleWidth = leftQuestionXOffset / screenWidth;
        // The extra divisors 1.11 and 1.31 give the hint and horizontal panels a smaller share
        // than the question's raw fraction of the screen.
        HintPanel.flexibleWidth = highlightedQuestionWidth / (screenWidth * 1.11f);
        RightPanel.flexibleWidth = (screenWidth - leftQuestionXOffset - highlightedQuestionWidth) / screenWidth;

        TopPanel.flexibleHeight = topQuestionYOffset / screenHeight;
        HorizontalPanel.flexibleHeight = highlightedQuestionHeight / (screenHeight * 1.31f);
        BottomPanel.flexibleHeight = (screenHeight - topQuestionYOffset - highlightedQuestionHeight) / screenHeight;
    }

    public void SetHintPanel(RectTransform hintTransform){
        HighlightedQuestion = hintTransform;
    }
}
}
