using UnityEngine;
using UnityEngine.UI;
using System;
using BestHTTP;

/// <summary>
/// Serializable so each pair can be set in the inspector. touchStar is the tap target and actStar
/// the filled star.
/// </summary>
[Serializable]
public class StarObject
{
    public GameObject touchStar;
    public GameObject actStar;
}

public class SurveyController : MonoBehaviour
{
    public StarObject[] tastyStars; //закрашенные и не закрашеннные звездочки оценки
    public StarObject[] appStars; //закрашенные и не закрашеншные звездочки оценки
    public Text titleOfTastyStars; //Заголовок секции Оценка вкуса
    public Text titleOfAppStars; //Заголовок секции Оценка приложения

    //Возаращаем после отправки
    public int tasteStarsCount;
    public int appStarsCount;

    // Поля ввода
    public InputField plusText;
    public InputField minusText;
    public InputField commentText;

    //Значение цвета заголовков по умолчанию
    private Color defaultTitleColor;

    //ссылка на кнопку опроса
    public GameObject surveyButton;

    //Объекты сообщений и плашек
    public GameObject resultLayer; //плашка для сообщений о состоянии отправки
    public GameObject loadingInfo; //об загрузке
    public GameObject successInfo; //об отправке
    public GameObject errorInfo; //об ошибке

    //переключатель
    public Toggle yesToogle;
    //Рекомендуете ли вы другим
    public bool isYouReccomendIt = true;

    // Use this for initialization
    void Awake ()
    {
        // Both titles are reset to this colour, so they should start with the same colour.
        defaultTitleColor = titleOfAppStars.color; //запоминаем цвет по умолчнию для команды сброса
        resultLayer.SetActive(false);
        loadingInfo.SetActive(false);
        successInfo.SetActive(false);
        errorInfo.SetActive(false);
        //назначение события для переключателя
        yesToogle.onValueChanged.AddListener(onPositiveToogleChangeValue);
	}
	
    //Перед переходом в окно опроса
    public void PrepareToOpenSurvey ()
    {
        //Чистка полей ввода
        plusText.text = String.Empty;
        minusText.text = String.Empty;
        commentText.text = String.Empty;

        //Скрытие звездочек
        foreach (StarObject aStarObj in tastyStars)
        {
            aStarObj.actStar.SetActive(false);
        }
        foreach (StarObject aStarObj in appStars)
        {
            aStarObj.actStar.SetActive(false);
        }

        tasteStarsCount = 0;
        appStarsCount = 0;

        //Рекомендует по умолчанию!!!
        isYouReccomendIt = true;
        yesToogle.isOn = true;

        titleOfTastyStars.color = defaultTitleColor;
        titleOfAppStars.color = defaultTitleColor;
    }

    //Назначение звездочек - вкуса чипсов
    public void SetTastyStars (GameObject newStarObj)
    {
        // Count is the 1-based position of the tapped star. Tapping the third pair gives 3, and
        // stars 0 to 2 are shown. An object found in no pair gives the array length, filling every
        // star.
        int cnt = 0;
        //Определяем количество звездочек
        foreach (StarObject aStarObj in tastyStars)
        {
            cnt++;
            if (aStarObj.touchStar == newStarObj || aStarObj.actStar == newStarObj)
            {
                break;
            }
        }
        titleOfTastyStars.color = defaultTitleColor;
        tasteStarsCount = cnt;
        //Показываем их
        foreach (StarObject aStarObj in tastyStars)
        {
            // Decrementing before the test shows exactly the first cnt stars.
            cnt--;
            aStarObj.actStar.SetActive(cnt >= 0);
        }
    }

    //Назначение звездочек - приложения
    public void SetAppStars (GameObject newStarObj)
    {
        // Same counting rule as SetTastyStars.
        int cnt = 0;
        //Определяем количество звездочек
        foreach (StarObject aStarObj in appStars)
        {
            cnt++;
            if (aStarObj.touchStar == newStarObj || aStarObj.actStar == newStarObj)
            {
                break;
            }
        }
        titleOfAppStars.color = defaultTitleColor;
        appStarsCount = cnt;
        //Показываем их
        foreach (StarObject aStarObj in appStars)
        {
            cnt--;
            aStarObj.actStar.SetActive(cnt >= 0);
        }
    }

    //Оправка анкеты
    public void SendSurvey ()
    {
        //Сброс цвета для заголовков
        titleOfTastyStars.color = defaultTitleColor;
        titleOfAppStars.color = defaultTitleColor;

        //Настройка первоначальной информации
        if (appStarsCount <= 0)
        {
            titleOfAppStars.color = Color.red;
        }

        if (tasteStarsCount <= 0)
        {
            titleOfTastyStars.color = Color.red;
        }

        if (appStarsCount <= 0 || tasteStarsCount <= 0)
        {
            return;
        }

        //Отправляем на сервер
        if (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified)
        {
            // onSurveyWasSended runs when Best HTTP completes the request, after this method has
            // returned.
            HTTPRequest serverConnection = new HTTPRequest(new Uri("http://survey.example/Feedback/UploadSurveyResult.php"), onSurveyWasSended);
            serverConnection.MethodType = HTTPMethods.Post;
            //Заполняем поля
            serverConnection.AddField("tastePoints", tasteStarsCount.ToString());
            serverConnection.AddField("appPoints", appStarsCount.ToString());
            serverConnection.AddField("advantages", plusText.text);
            serverConnection.AddField("disadvantages", minusText.text);
            serverConnection.AddField("comments", commentText.text);
            // The recommendation is sent as "1" or "0".
            serverConnection.AddField("isReccomendToOther", isYouReccomendIt ? "1" : "0");
            //Отправляем
            serverConnection.Send();
            //Показываем. Что идет загрузка
            resultLayer.SetActive(true);
            loadingInfo.SetActive(true);
            successInfo.SetActive(false);
            errorInfo.SetActive(false);
        }
        else
        {
            //Если сети нету - то сообщаем
            resultLayer.SetActive(true);
            errorInfo.SetActive(true);
        }
    }

    // Обработка отправки опроса
    public void onSurveyWasSended (HTTPRequest request, HTTPResponse response)
    {
        //Все удачно!!!
        if (request.State == HTTPRequestStates.Finished && response.IsSuccess)
        {
            //Показываем, что опрос будет больше не нужен!!!
            SPlayerPrefs.SetInt("IsSurveyComplete", 1);
            surveyButton.SetActive(false);
            loadingInfo.SetActive(false);
            successInfo.SetActive(true);
        }
        else //Вывод сообщения об ошибке
        {
            loadingInfo.SetActive(false);
            errorInfo.SetActive(true);
        }
        // Вывод лога
        if (response != null)
        {
            // response is null when no answer arrived.
            Debug.Log(response.DataAsText);
        }
    }

    //Изменение значения переключателя
    public void onPositiveToogleChangeValue (bool newValueForPositiveToggle)
    {
        isYouReccomendIt = newValueForPositiveToggle;
    }
}
