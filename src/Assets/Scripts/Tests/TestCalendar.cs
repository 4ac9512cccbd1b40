/*
 * Shows a calendar under this object for 31 March 2021 and moves it a month with the arrow keys.
 */
using System;
using UnityEngine;

public class TestCalendar : MonoBehaviour
{
    DateTime lDate;
    Calendar lCalendar;
    void Start()
    {
        lDate = DateTime.Now;
        lDate = new DateTime(2021, 3, 31);
        lCalendar = Calendar.Create(lDate);
        lCalendar.transform.SetParent(transform);
        (lCalendar.transform as RectTransform).anchoredPosition3D = Vector3.zero;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            // AddMonths clamps the day: from 31 March the right arrow gives 30 April, then 30 May.
            lDate = lDate.AddMonths(1);
            lCalendar.SetDate(lDate);
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            lDate = lDate.AddMonths(-1);
            lCalendar.SetDate(lDate);
        }

    }
}
