<!DOCTYPE html>
<!-- 代替正式网站的动态公告页 -->
<html>
<head><meta charset="utf-8"><title>公告</title></head>
<body style="margin:4px;font-size:12px">
<p>欢迎使用 ZALVETIA 外汇客户端。</p>
<p>本周三 21:30 公布美国11月零售销售数据，请注意市场波动。</p>
</body>
</html>
